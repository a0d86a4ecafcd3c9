/*
 * Plays a squash animation on a UI icon and an optional border. Over squashPeriod a curve drives
 * an integer squash amount that is written to a per-instance copy of the squash material and, when
 * applyScale is set, widens the icon by twice that amount while shortening it by the same.
 * Parameters come from customParams when useCustomParams is set, otherwise from GConfig.
 * Initialise records starting sizes and copies the material once; Restore puts sizes, material and
 * the shader value back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tuning for SquashPP; applyScale decides whether the icon's size changes or only the shader
/// value.
/// </summary>
[System.Serializable]
public class SquashParams
{
    public float squashPeriod;
    public float squashValue;
    public AnimationCurve squashCurve;
    public float borderSquashValue;
    public AnimationCurve borderSquashCurve;
    public Material baseMaterial;
    public Material squashMaterial;
    public bool applyScale = true;
}

public class SquashPP : MonoBehaviour
{
    public float idlePeriod = 1;
    
    private Material squashMaterial;
    public Image iconImage;
    public Image borderImage;
    
    /// <summary>
    /// Shader property ID looked up once and shared by all instances.
    /// </summary>
    private static readonly int Squash = Shader.PropertyToID("_Squash");

    /// <summary>
    /// Sizes are truncated to whole pixels, e.g. a rect 31.7 wide is stored as 31.
    /// </summary>
    private int initialScaleX;
    private int initialScaleY;
    
    private int initialBorderScaleX;
    private int initialBorderScaleY;

    public bool useCustomParams;
    public SquashParams customParams;
    
    private SquashParams squashParams
    {
        get
        {
            if (useCustomParams)
                return customParams;
            return GConfig.I.squashParams;
        }
    }

    private bool initialised = false;
    /// <summary>
    /// Runs once, so later rect size changes are ignored unless RegenerateStartScale is called.
    /// </summary>
    private void Initialise()
    {
        if (initialised)
            return;
        initialised = true;
        
        RegenerateStartScale();
        // Copying the material lets each instance set _Squash without affecting other images that
        // use the asset.
        squashMaterial = new Material(squashParams.squashMaterial);
    }

    public void RegenerateStartScale()
    {
        initialScaleX = (int)iconImage.rectTransform.rect.width;
        initialScaleY = (int)iconImage.rectTransform.rect.height;
        
        if (borderImage != null)
        {
            initialBorderScaleX = (int)borderImage.rectTransform.rect.width;
            initialBorderScaleY = (int)borderImage.rectTransform.rect.height;   
        }
    }

    public IEnumerator TestCO()
    {
        while (true)
        {
            Restore();
            yield return new WaitForSeconds(idlePeriod);
            yield return StartCoroutine(TriggerCO());
        }
    }

    public void Restore()
    {
        if (!initialised)
            Initialise();
        
        squashMaterial.SetFloat(Squash,0);
        
        iconImage.material = squashParams.baseMaterial;
        iconImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, initialScaleX);
        iconImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, initialScaleY);
        
        if (borderImage != null)
        {
            borderImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, initialBorderScaleX);
            borderImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, initialBorderScaleY);   
        }
    }

    public void Trigger()
    {
        Restore();
        StartCoroutine(TriggerCO());
    }

    /// <summary>
    /// Skipped outside play mode and when GConfig.I is null, since Restore can read GConfig's
    /// params.
    /// </summary>
    private void OnDisable()
    {
        if (!Application.isPlaying)
            return;
        
        if (GConfig.I == null)
            return;
        
        Restore();
    }

    public IEnumerator TriggerCO()
    {
        Initialise();
        
        iconImage.material = squashMaterial;
        
        float t = 0;
        while (t < 1)
        {
            t+= Time.deltaTime / squashParams.squashPeriod;

            // Curve value 0.5 with squashValue 6 gives 3, so a 40x40 icon becomes 46 wide and 34
            // tall that frame.
            int squash = Mathf.RoundToInt(squashParams.squashCurve.Evaluate(t) * squashParams.squashValue);
            
            squashMaterial.SetFloat(Squash, squash);
                
            if (squashParams.applyScale)
            {
                iconImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
                    initialScaleX + squash * 2);
                iconImage.rectTransform.SetSizeWithCurrentAnchors(
                    RectTransform.Axis.Vertical, initialScaleY - squash * 2);   
            }

            if (borderImage != null)
            {
                int borderSquash = Mathf.RoundToInt(squashParams.borderSquashCurve.Evaluate(t) * squashParams.borderSquashValue);
                
                borderImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
                    initialBorderScaleX + borderSquash * 2);
                borderImage.rectTransform.SetSizeWithCurrentAnchors(
                    RectTransform.Axis.Vertical, initialBorderScaleY - borderSquash * 2);   
            }
                
            yield return null;
        }

        // Only the material is reset here; sizes from the last frame stay until Restore.
        iconImage.material = squashParams.baseMaterial;
    }
}
