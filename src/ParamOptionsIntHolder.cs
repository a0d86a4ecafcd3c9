using System;
using UnityEngine;

/// <summary>
/// A number option between minimum and maximum (SliderOptionUI), or a key binding (BindingOptionUI).
/// </summary>
public class ParamOptionsIntHolder : OptionsValueHolder
{
    public Func<int> readFunc;
    public Action<int> onApply;
    public int minimum;
    public int maximum = 1;

    public int Value { get; private set; }
    public int PreviousValue { get; private set; }

    private SliderOptionUI slider;
    private BindingOptionUI binding;

    protected override void ConnectUI()
    {
        slider = GetComponent<SliderOptionUI>();
        binding = GetComponent<BindingOptionUI>();
        if (slider != null)
        {
            slider.SetRange(minimum, maximum);
            slider.onValueChanged += v => SetValue(v);
        }
        if (binding != null)
        {
            binding.onValueChanged += v => SetValue(v);
        }
    }

    /// <summary>
    /// A binding's value is a key; any other is kept between minimum and maximum.
    /// </summary>
    public void SetValue(int v)
    {
        Value = binding != null ? v : Mathf.Clamp(v, minimum, maximum);
        Show();
        OnChanged();
    }

    private void Show()
    {
        if (slider != null)
        {
            slider.SetValue(Value);
        }
        if (binding != null)
        {
            binding.SetValue(Value);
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
        int stored = readFunc != null ? readFunc() : PreviousValue;
        Value = PreviousValue;
        Show();
        if (stored != PreviousValue)
        {
            onApply?.Invoke(PreviousValue);
        }
    }
}
