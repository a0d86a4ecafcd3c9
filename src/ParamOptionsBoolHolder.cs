using System;

/// <summary>
/// An on/off option (ToggleOptionUI).
/// </summary>
public class ParamOptionsBoolHolder : OptionsValueHolder
{
    public Func<bool> readFunc;
    public Action<bool> onApply;

    public bool Value { get; private set; }
    public bool PreviousValue { get; private set; }

    private ToggleOptionUI ui;

    protected override void ConnectUI()
    {
        ui = GetComponent<ToggleOptionUI>();
        if (ui != null)
        {
            ui.onValueChanged += v => SetValue(v);
        }
    }

    public void SetValue(bool v)
    {
        Value = v;
        if (ui != null)
        {
            ui.SetValue(v);
        }
        OnChanged();
    }

    protected override void ReadCurrent()
    {
        Value = readFunc != null ? readFunc() : Value;
        if (ui != null)
        {
            ui.SetValue(Value);
        }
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
        bool stored = readFunc != null ? readFunc() : PreviousValue;
        Value = PreviousValue;
        if (ui != null)
        {
            ui.SetValue(Value);
        }
        if (stored != PreviousValue)
        {
            onApply?.Invoke(PreviousValue);
        }
    }
}
