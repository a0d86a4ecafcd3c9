using System;
using Cat.Localization;
using UnityEngine.UI;

/// <summary>
/// An on/off option: a Toggle (its own one when the row has none).
/// </summary>
public class ToggleOptionUI : OptionUI
{
    public Toggle toggle;

    /// <summary>
    /// Shows "on" or "off", when the row has it.
    /// </summary>
    public TextUI valueUI;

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

    public override void Awake()
    {
        base.Awake();
        Control.onValueChanged.AddListener(v =>
        {
            ShowValue(v);
            onValueChanged?.Invoke(v);
        });
    }

    public void SetValue(bool value)
    {
        Control.SetIsOnWithoutNotify(value);
        ShowValue(value);
    }

    private void ShowValue(bool value)
    {
        if (valueUI != null)
        {
            valueUI.Text = LocalizationEngine.GetText(value ? "option_on" : "option_off");
        }
    }
}
