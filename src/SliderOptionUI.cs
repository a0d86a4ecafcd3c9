using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A number option between a minimum and a maximum: a Slider of whole numbers (its own one when the
/// row has none), with the number shown.
/// </summary>
public class SliderOptionUI : OptionUI
{
    public Slider slider;
    public TextUI valueUI;

    public Action<int> onValueChanged;

    protected Slider Control
    {
        get
        {
            if (slider == null)
            {
                slider = GetComponentInChildren<Slider>(true);
            }
            if (slider == null)
            {
                slider = gameObject.AddComponent<Slider>();
            }
            return slider;
        }
    }

    public override void Awake()
    {
        base.Awake();
        Control.wholeNumbers = true;
        Control.onValueChanged.AddListener(v =>
        {
            ShowNumber(Mathf.RoundToInt(v));
            onValueChanged?.Invoke(Mathf.RoundToInt(v));
        });
    }

    public void SetRange(int min, int max)
    {
        Control.minValue = min;
        Control.maxValue = max;
    }

    public virtual void SetValue(int value)
    {
        Control.SetValueWithoutNotify(value);
        ShowNumber(value);
    }

    protected virtual void ShowNumber(int value)
    {
        if (valueUI != null)
        {
            valueUI.Text = value.ToString();
        }
    }
}
