/*
 * Shows a production bar filled to currentStage out of maxStages by setting the material's _Cutoff
 * value.
 */
using UnityEngine;
using UnityEngine.UI;

public class HintsProductionArrowPopUp : GameUIElement
{
    public override void Awake()
    {
        base.Awake();
        // Gives this image its own material copy, so cutoff changes do not reach other images that
        // share the original.
        this.prodBarImage.material = new Material(this.prodBarImage.material);
        // The cast avoids integer division: stage 1 of 3 gives about 0.33.
        float value = (float)currentStage / maxStages;
        this.SetStageValue(value);
    }

    private void SetStageValue(float v)
    {
        MaterialPropUtils.SetMaterialFloat(this.prodBarImage, "_Cutoff", 1f - v);
    }

    public Image prodBarImage;

    public int maxStages = 3;

    public int currentStage;
}
