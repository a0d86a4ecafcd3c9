using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The image of a scale's class (its bad sprite at the scale's threat).
/// </summary>
public class ClassImageUI : GameUIElement
{
    public Image image;

    public void AssignScale(ScaleDefinition scaleDef)
    {
        if (image == null) image = GetComponent<Image>();
        if (image != null && scaleDef != null)
            image.sprite = scaleDef.GetBadScaleForValue(Game.I.scalesHandler.ThreatWithBoss(scaleDef), false);
    }
}
