using System;

/// <summary>
/// An option among values (DropdownOptionUI): values are what is applied, locValues what is shown
/// (same order); locValuesKeys, when given, are their localisation keys.
/// </summary>
public class ParamOptionsStringHolder : ParamOptionsHolder<string>
{
    public string[] values = new string[0];
    public string[] locValues;
    public string[] locValuesKeys;

    private DropdownOptionUI ui;

    protected override void ConnectUI()
    {
        ui = GetComponent<DropdownOptionUI>();
        if (ui != null)
        {
            ui.SetOptions(locValues != null && locValues.Length == values.Length ? locValues : values);
            ui.onValueChanged += i =>
            {
                if (i >= 0 && i < values.Length)
                {
                    SetValue(values[i]);
                }
            };
        }
    }

    protected override void Show()
    {
        if (ui != null)
        {
            ui.SetValue(Math.Max(0, Array.IndexOf(values, Value)));
        }
    }
}
