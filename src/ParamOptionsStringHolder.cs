using System;

/// <summary>
/// An option among values (DropdownOptionUI): values are what is applied, locValues what is shown
/// (same order); locValuesKeys, when given, are their localisation keys.
/// </summary>
public class ParamOptionsStringHolder : OptionsValueHolder
{
    public Func<string> readFunc;
    public Action<string> onApply;
    public string[] values = new string[0];
    public string[] locValues;
    public string[] locValuesKeys;

    public string Value { get; private set; }
    public string PreviousValue { get; private set; }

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

    public void SetValue(string v)
    {
        Value = v;
        Show();
        OnChanged();
    }

    private void Show()
    {
        if (ui != null)
        {
            ui.SetValue(Math.Max(0, Array.IndexOf(values, Value)));
        }
    }

    protected override void ReadCurrent()
    {
        Value = readFunc != null ? readFunc() : Value;
        Show();
    }

    protected override void ApplyPending()
    {
        onApply?.Invoke(Value);
    }

    public override void ConfirmPreviousValue()
    {
        ReadCurrent();
        PreviousValue = Value;
        HasPending = false;
    }

    public override void ReloadPreviousValue()
    {
        // A row never shown has no previous value of its own: the setting is left as stored.
        if (!connected)
        {
            return;
        }
        HasPending = false;
        string stored = readFunc != null ? readFunc() : PreviousValue;
        Value = PreviousValue;
        Show();
        if (stored != PreviousValue)
        {
            onApply?.Invoke(PreviousValue);
        }
    }
}
