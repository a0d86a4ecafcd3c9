using UnityEngine;

/// <summary>
/// One scale on screen, with the image of its class.
/// </summary>
public class UIScaleBalance : GameUIElement
{
    public ScaleDefinition scale;
    public ClassImageUI classImageUI;

    public void SetVisible(bool visible)
    {
        this.SetActive(visible);
        if (visible && classImageUI != null && scale != null)
            classImageUI.AssignScale(scale);
    }

    /// <summary>
    /// A squash of the class image, when a prediction of the scale comes in.
    /// </summary>
    public void SquashClassImageUI()
    {
        if (classImageUI != null && classImageUI.isActiveAndEnabled)
            StartCoroutine(ScaleCO(classImageUI.transform, 0.2f, 0.8f, 1f));
    }
}
