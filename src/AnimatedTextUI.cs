using System.Collections;
using UnityEngine;

/// <summary>
/// A text that appears letter by letter (typewriter), at the pace of the options' text speed.
/// </summary>
public class AnimatedTextUI : TextUI
{
    /// <summary>
    /// Letters per second at text speed 1; characters speak a little slower.
    /// </summary>
    public float lettersPerSecond = 20f;

    public string FullText { get; private set; } = string.Empty;

    private Coroutine animation;

    public void AnimateText(string text, TextBoxType boxType)
    {
        AnimateText(text, color, boxType);
    }

    public void AnimateText(string text, Color textColor, TextBoxType boxType)
    {
        FullText = text ?? string.Empty;
        color = textColor;
        if (animation != null)
        {
            StopCoroutine(animation);
            animation = null;
        }
        if (!isActiveAndEnabled || (OConfig.Instance != null && OConfig.Instance.InstantPopups))
        {
            Text = FullText;
            return;
        }
        float speed = lettersPerSecond * Mathf.Max(1, OConfig.Instance != null ? OConfig.Instance.textSpeed : 5);
        if (boxType == TextBoxType.InGameCharacter)
        {
            speed *= 0.5f;
        }
        animation = StartCoroutine(AnimateCO(speed));
    }

    private IEnumerator AnimateCO(float speed)
    {
        float shown = 0;
        Text = string.Empty;
        while (shown < FullText.Length)
        {
            shown += speed * Time.deltaTime;
            Text = FullText.Substring(0, Mathf.Min(FullText.Length, Mathf.FloorToInt(shown)));
            yield return null;
        }
        Text = FullText;
        animation = null;
    }
}
