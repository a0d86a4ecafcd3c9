using System;
using UnityEngine.UI;

/// <summary>
/// An on/off option: a Toggle (its own one when the row has none).
/// </summary>
public class ToggleOptionUI : OptionUI
{
    public Toggle toggle;

    public Action<bool> onValueChanged;

    private Toggle Control
    {
        get
        {
            if (toggle == null)
            {
                toggle = GetComponentInChildren<Toggle>(true);
            }
            if (toggle == null)
            {
                toggle = gameObject.AddComponent<Toggle>();
            }
            return toggle;
        }
    }

    public bool Value
    {
        get { return Control.isOn; }
    }

    public override void Awake()
    {
        base.Awake();
        Control.onValueChanged.AddListener(v => onValueChanged?.Invoke(v));
    }

    public void SetValue(bool value)
    {
        Control.SetIsOnWithoutNotify(value);
    }
}
