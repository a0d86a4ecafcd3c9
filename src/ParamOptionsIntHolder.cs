using UnityEngine;

/// <summary>
/// A number option between minimum and maximum (SliderOptionUI), or a key binding (BindingOptionUI).
/// </summary>
public class ParamOptionsIntHolder : ParamOptionsHolder<int>
{
    public int minimum;
    public int maximum = 1;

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
    /// A key binding is not applied: StaticInput reads the player's keys from the options itself.
    /// </summary>
    public override void ApplyStored()
    {
        if (GetComponent<BindingOptionUI>() == null)
        {
            base.ApplyStored();
        }
    }

    /// <summary>
    /// A binding's value is a key; any other is kept between minimum and maximum.
    /// </summary>
    protected override int Limit(int v)
    {
        return binding != null ? v : Mathf.Clamp(v, minimum, maximum);
    }

    protected override void Show()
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
}
