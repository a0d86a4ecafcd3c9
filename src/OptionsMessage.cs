using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The options screen's panel: it holds the options' rows (built by OptionsGenerator) and the
/// binding rows of the keyboard and of the controller.
/// </summary>
public class OptionsMessage : MonoBehaviour
{
    public List<BindingOptionUI> keyboardBindingUIs = new List<BindingOptionUI>();
    public List<BindingOptionUI> controllerBindingUIs = new List<BindingOptionUI>();

    public bool IsOpen
    {
        get { return gameObject.activeSelf; }
    }

    public void Open()
    {
        gameObject.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
