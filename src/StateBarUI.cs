using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A bar of a value out of a maximum (food turns of a creature), with its colour.
/// </summary>
public class StateBarUI : GameUIElement
{
    public Image fillImage;
    public TextUI textUI;

    public int Value { get; private set; }
    public int MaxValue { get; private set; } = 1;

    public float Fill
    {
        get { return MaxValue > 0 ? Mathf.Clamp01((float)Value / MaxValue) : 0f; }
    }

    public void SetupNumber(int maxValue)
    {
        MaxValue = maxValue;
        Refresh();
    }

    public void SetValue(int value)
    {
        Value = value;
        Refresh();
    }

    public void SetColor(Color color)
    {
        if (fillImage != null)
        {
            fillImage.color = color;
        }
    }

    private void Refresh()
    {
        if (fillImage != null)
        {
            fillImage.fillAmount = Fill;
        }
        if (textUI != null)
        {
            textUI.Text = Value + "/" + MaxValue;
        }
    }
}
