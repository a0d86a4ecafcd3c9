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

    /// <summary>
    /// Apply: the changes made on the rows are applied and saved.
    /// </summary>
    public ActionButton BtnApply;

    /// <summary>
    /// Back: the changes not applied are dropped and the screen closes.
    /// </summary>
    public ActionButton BtnBack;

    /// <summary>
    /// One per group of options, in the order of OptionsGenerator's pivots (video, interface,
    /// audio, game, controls, accessibility).
    /// </summary>
    public ActionButton[] tabButtons = new ActionButton[0];

    private int shownGroup;

    public bool IsOpen
    {
        get { return gameObject.activeSelf; }
    }

    private void Awake()
    {
        if (BtnApply != null)
        {
            BtnApply.action = () =>
            {
                Game.I.optionsGenerator.ApplyOptions();
                Game.I.optionsGenerator.ConfirmOptions();
            };
        }
        if (BtnBack != null)
        {
            BtnBack.action = () =>
            {
                Game.I.optionsGenerator.ReloadOptions();
                Close();
            };
        }
        for (int i = 0; i < tabButtons.Length; i++)
        {
            int group = i;
            tabButtons[i].action = () => ShowGroup(group);
        }
    }

    /// <summary>
    /// Opens on the group shown last.
    /// </summary>
    public void Open()
    {
        gameObject.SetActive(true);
        if (tabButtons.Length > 0)
        {
            ShowGroup(shownGroup);
        }
    }

    private void ShowGroup(int group)
    {
        shownGroup = group;
        Game.I.optionsGenerator.ShowGroup(group);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
