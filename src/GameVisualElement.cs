/*
 * Base visual element that wraps a PixelTransform for smooth and pixel-snapped positioning, shows
 * and hides itself through SetActive, and supplies coroutine helpers that tween scale, position,
 * colour, numbers and materials. Most helpers fall back to a GConfig period when given 0. Material
 * pulses record each renderer's first material in a dictionary, so repeated pulses and the
 * OnEnable/OnDisable reset can put it back. Input checks combine a special-focus flag, the
 * ignoreInputBlocking override and the InputEnabler state of the nearest UILayer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameVisualElement : GameElement
{
    /// <summary>
    /// When true, OnEnable starts AlignCO for elements whose Alignable is true; it is read only at
    /// enable time, so a later change affects only elements enabled afterwards.
    /// </summary>
    public static bool CONTINUOUS_ALIGN_TO_VIEW = false;

    public virtual bool Alignable
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Runs until stopped or disabled, realigning once per frame after the first yield.
    /// </summary>
    protected IEnumerator AlignCO()
    {
        while (true)
        {
            yield return null;

            DoAlign();
        }
    }

    /// <summary>
    /// Copies only the camera's local X euler angle onto this transform and keeps its own Y and Z,
    /// so the element tilts to the camera's pitch.
    /// </summary>
    protected void DoAlign()
    {
        Transform tr = transform;

        Vector3 le = tr.localEulerAngles;

        le.x = Game.I.MainCamera.transform.localEulerAngles.x;

        tr.localEulerAngles = le;
    }

    /// <summary>
    /// Filled lazily by pixelTransform, which adds a PixelTransform component the first time if
    /// none exists.
    /// </summary>
    protected Ref<PixelTransform> _pixelTransform;

    public virtual PixelTransform pixelTransform
    {
        get
        {
            if (!_pixelTransform.isSet)
                _pixelTransform.Set(gameObject.GetOrAddComponent<PixelTransform>());
            return _pixelTransform.reference;
        }
    }

    /// <summary>
    /// When true, CanInteract ignores special focus and input-layer blocking, and the CanvasGroup
    /// ignores parent groups.
    /// </summary>
    public bool ignoreInputBlocking = false; 
    private bool originalIgnoreInputBlocking;
    private bool originalSaved = false;
    /// <summary>
    /// Saves the current value before forcing true, so RestoreIgnoreInputBlocking returns to it;
    /// two calls in a row save true the second time, so the later restore leaves it true.
    /// </summary>
    public void TemporarySetIgnoreInputBlocking()
    {
        // Save old value
        originalIgnoreInputBlocking = ignoreInputBlocking;
        SetIgnoreInputBlocking(true);
    }
    
    public void RestoreIgnoreInputBlocking()
    {
        // Restore
        SetIgnoreInputBlocking(originalIgnoreInputBlocking);
    }
    
    /// <summary>
    /// Adds a CanvasGroup if none exists, so any toggle leaves a CanvasGroup on the object.
    /// </summary>
    private void SetIgnoreInputBlocking(bool choice)
    {
        ignoreInputBlocking = choice;
        // Update based on choice
        this.GetOrAddComponent<CanvasGroup>().ignoreParentGroups = choice;
    }

    public bool verbose;

    protected Action onMoveEnd;

    /// <summary>
    /// Exact position last passed to the PixelTransform, which can differ from transform.position
    /// after pixel alignment.
    /// </summary>
    public Vector3 SmoothPos
    {
        get
        {
            return this.pixelTransform.smoothPos;
        }
    }

    public Vector3 SmoothLocalPos
    {
        get
        {
            return this.pixelTransform.smoothLocalPos;
        }
    }

    public virtual void SetPos(Vector3 p, bool moving = false)
    {
        pixelTransform.SetPos(p, moving);
    }

    public void SetLocalPos(Vector3 p, bool moving = false)
    {
        pixelTransform.SetLocalPos(p, moving);
    }

    public void Show(bool choice)
    {
        if (choice)
        {
            Show();
        }
        else
        {
            Hide();
        }
    }

    public virtual void Show()
    {
        this.SetActive(true);
    }

    /// <summary>
    /// Besides deactivating, ends any tooltip hover on this element, but only once Game.Ready is
    /// true.
    /// </summary>
    public virtual void Hide()
    {
        this.SetActive(false);
        if (hoveringTP && Game.Ready)
        {
            Game.I.toolTipPopUp.StopHover_OnElement(this);
        }
    }

    public bool IsShown()
    {
        return !IsHidden();
    }

    /// <summary>
    /// Uses activeSelf, so an element whose parent is inactive still counts as shown.
    /// </summary>
    public virtual bool IsHidden()
    {
        return !gameObject.activeSelf;
    }

    /// <summary>
    /// t advances by deltaTime/period each frame, e.g. period 0.5 at 60 fps takes about 30 frames.
    /// LerpUnclamped lets curve values outside 0..1 overshoot, and the last t may pass 1, so the
    /// scale is set exactly to toScale afterwards.
    /// </summary>
    public IEnumerator ScaleCO(Transform targetTr, float period = 0, float fromScale = 1, float toScale = 1, Action<float> callback = null, AnimationCurve curve = null, Action onEnd = null)
    {
        if (period == 0)
            period = GConfig.I.floatPopPulsePeriod;

        Vector3 start = Vector3.one * fromScale;
        Vector3 end = Vector3.one * toScale;

        float t = 0;
        while (t < 1)
        {
            t += Time.deltaTime / period;

            float value = t;
            if (curve != null)
                value = curve.Evaluate(t);

            targetTr.localScale = Vector3.LerpUnclamped(start, end, value);

            callback?.Trigger(value);

            yield return null;
        }

        targetTr.localScale = end;

        callback?.Trigger(1);

        onEnd?.Trigger();
    }

    /// <summary>
    /// Each frame moves with moving=true, so the tween is not pixel-snapped; the final SetLocalPos
    /// without moving snaps the end position. Lerp clamps, so curve values outside 0..1 are
    /// clamped.
    /// </summary>
    public IEnumerator MoveLocalCO(PixelTransform targetTr, float period = 0, Vector3 fromLocalPos = default(Vector3), Vector3 toLocalPos = default(Vector3), AnimationCurve curve = null, Action onEnd = null, bool repeat = false)
    {
        if (period == 0)
            period = GConfig.I.floatPopPulsePeriod;

        Vector3 start = fromLocalPos;
        Vector3 end = toLocalPos;

        float t = 0;
        while (t < 1)
        {
            t += Time.deltaTime / period;

            float value = curve != null ? curve.Evaluate(t) : t;

            // A null target only logs a warning each frame while the timer keeps running.
            if (targetTr == null)
            {
                Cat.Debug.LogWarning("Trying to MoveLocalCO a null object!");
            }
            else
            {
                targetTr.SetLocalPos(Vector3.Lerp(start, end, value), true);
            }

            yield return null;

            // With repeat, t resets after reaching 1, so the loop never ends and the end callbacks
            // are not reached.
            if (repeat && t >= 1)
                t = 0;
        }

        if (targetTr != null)
            targetTr.SetLocalPos(end);

        onMoveEnd.Trigger();
        onEnd.Trigger();
    }

    /// <summary>
    /// to is invoked before the loop and again every frame, so the tween follows a moving target.
    /// </summary>
    public IEnumerator ActionCO(Action<Vector3> action, float period = 0, Vector3 from = default(Vector3), Func<Vector3> to = null, AnimationCurve curve = null, Action onEnd = null, bool repeat = false)
    {
        if (period == 0)
            period = GConfig.I.floatPopPulsePeriod;

        Vector3 start = from;
        Vector3 end = to();

        float t = 0;
        while (t < 1)
        {
            t += Time.deltaTime / period;

            float value = curve != null ? curve.Evaluate(t) : t;

            end = to();

            action(Vector3.Lerp(start, end, value));

            yield return null;

            if (repeat && t >= 1)
                t = 0;
        }

        action(end);
        
        onEnd.Trigger();
    }

    /// <summary>
    /// Offsets the starting local position by centred Perlin noise times magnitude times
    /// Time.deltaTime, so the offset is smaller at higher frame rates. Both axes use the same noise
    /// sample and move in proportion to their magnitudes. The position is restored and snapped at
    /// the end.
    /// </summary>
    public IEnumerator TrembleCO(PixelTransform targetTr, float duration = 0, float wave_period = 0,
        float xMagnitude = 30, float yMagnitude = 30)
    {
        if (duration == 0) duration = GConfig.I.tremblePeriod;
        if (wave_period == 0) wave_period = GConfig.I.trembleWavePeriod;

        float t_duration = 0;
        Vector3 startPos = targetTr.smoothLocalPos;
        
        while (t_duration <= duration)
        {
            // Unity's overloaded == treats a destroyed component as null, so the tremble stops if
            // the element is destroyed mid-animation.
            if (this == null)
            {
                Cat.Debug.LogError("Trying to tremble a NULL element. Skip." );
                yield break;
            }
            
            t_duration += Time.deltaTime;

            Vector3 newPos = startPos +
                             new Vector3(
                                 (Mathf.PerlinNoise(t_duration / wave_period, 0) - 0.5f) * xMagnitude,
                                 (Mathf.PerlinNoise(t_duration / wave_period, 0) - 0.5f) * yMagnitude, 0) *
                             Time.deltaTime;
            targetTr.SetLocalPos(newPos, true);

            yield return null;
        }

        targetTr.SetLocalPos(startPos);
    }

    /// <summary>
    /// Like TrembleCO but periodic: X follows a cosine, and Y is the absolute value of a cosine
    /// shifted by a quarter period, i.e. |sin| times yMagnitude, so the Y offset is never negative.
    /// With wave_period 1 at t 0.25 the Y offset is yMagnitude × deltaTime.
    /// </summary>
    public IEnumerator JumpsCO(PixelTransform targetTr, float duration = 0, float wave_period = 0,
        float xMagnitude = 0, float yMagnitude = 30)
    {
        if (duration == 0) duration = GConfig.I.tremblePeriod;
        if (wave_period == 0) wave_period = GConfig.I.trembleWavePeriod;
        
        Vector3 startPos = targetTr.smoothLocalPos;
        float t_duration = 0;
        while (t_duration <= duration)
        {
            t_duration += Time.deltaTime;
            Vector3 newPos = startPos +
                             new Vector3(
                                 Mathf.Cos(t_duration * Mathf.PI * 2 / wave_period) * xMagnitude,
                                 Mathf.Abs(Mathf.Cos(t_duration * Mathf.PI * 2 / wave_period + Mathf.PI / 2) * yMagnitude),0) *
                             Time.deltaTime;
            targetTr.SetLocalPos(newPos, true);

            yield return null;
        }

        targetTr.SetLocalPos(startPos);
    }

    /// <summary>
    /// Repeats DarkenCO with one extra frame between cycles until the coroutine is stopped.
    /// </summary>
    public IEnumerator KeepDarkenCO(Image targetImage, float period = 0, float magnitude = -.2f)
    {
        while (true)
        {
            yield return StartCoroutine(DarkenCO(targetImage, period, magnitude));
            yield return null;
        }
    }

    /// <summary>
    /// Multiplying a colour scales alpha too, so alpha is reset. Magnitude -0.2 gives 0.8 grey; the
    /// factor |t-0.5|×2 goes from 1 (white) to 0 (darkest) at mid-period and back, then the image
    /// is set to white.
    /// </summary>
    public IEnumerator DarkenCO(Image targetImage, float period = 0, float magnitude = -.2f)
    {
        if (period == 0)
            period = GConfig.I.uiColorPeriod;

        Color start = Color.white;
        Color end = start * (1 + magnitude);

        end.a = start.a;

        float t = 0;
        while (t < 1)
        {
            t += Time.deltaTime / period;
            targetImage.color = Color.Lerp(end, start, Mathf.Abs(t - .5f) * 2);
            yield return null;
        }

        targetImage.color = start;
    }

    protected IEnumerator ColorCO(Image image, Color targetColor, float period = 0)
    {
        yield return ColorCO(image, targetColor, Color.white, period);
    }

    /// <summary>
    /// There is no final assignment, but Color.Lerp clamps t, so the frame where t reaches 1 sets
    /// targetColor.
    /// </summary>
    protected IEnumerator ColorCO(Image image, Color targetColor, Color fromColor, float period = 0)
    {
        if (period == 0)
            period = GConfig.I.uiColorPeriod;

        Color start = fromColor;
        Color end = targetColor;

        float t = 0;
        while (t < 1)
        {
            t += Time.deltaTime / period;
            image.color = Color.Lerp(start, end, t);

            yield return null;
        }
    }


    /// <summary>
    /// Materials each renderer had before its first pulse; entries stay until ResetAllMaterials
    /// clears them, so later pulses restore from the first recorded material.
    /// </summary>
    private Dictionary<SpriteRenderer, Material> originalMaterialsSR;
    private Dictionary<Image, Material> originalMaterialsImages;

    /// <summary>
    /// TryAdd keeps the first recorded material, so a second call restores that original before
    /// assigning the new one.
    /// </summary>
    protected void AssignTemporaryMaterial(SpriteRenderer r, Material mat)
    {
        if (originalMaterialsSR == null)
            originalMaterialsSR = new Dictionary<SpriteRenderer, Material>();

        originalMaterialsSR.TryAdd(r, r.sharedMaterial);

        // Restore original (in case we pulsed twice)
        r.sharedMaterial = originalMaterialsSR[r];

        // Apply
        r.material = mat;
    }
    /// <summary>
    /// Applies the first pulse colour's material at once and leaves it in place; ResetPulseMaterial
    /// or ResetAllMaterials put the original back.
    /// </summary>
    public void PulseMaterial(SpriteRenderer ui, PulseColor pulseColor1, PulseColor pulseColor2 = PulseColor.NONE,
        float period = 0, int nPulses = 1, bool oneSided = true)
    {
        
        if (originalMaterialsSR == null)
            originalMaterialsSR = new Dictionary<SpriteRenderer, Material>();

        originalMaterialsSR.TryAdd(ui, ui.sharedMaterial);

        // Restore original (in case we pulsed twice)
        ui.sharedMaterial = originalMaterialsSR[ui];

        Material mat1 = Game.I.materialHelper.GetPulseMaterial(pulseColor1);

        ui.material = mat1;
    }
    /// <summary>
    /// mat2 is the restored original when pulseColor2 is NONE. value rises from 0 to 1 at mid-pulse
    /// and falls back, so a two-sided pulse shows mat1 for t between 0.25 and 0.75 and mat2
    /// otherwise. With nPulses 0 only the restore runs.
    /// </summary>
    protected IEnumerator PulseMaterialCO(SpriteRenderer ui, PulseColor pulseColor1, PulseColor pulseColor2 = PulseColor.NONE,
        float period = 0, int nPulses = 1, bool oneSided = true)
    {
        if (originalMaterialsSR == null)
            originalMaterialsSR = new Dictionary<SpriteRenderer, Material>();

        originalMaterialsSR.TryAdd(ui, ui.sharedMaterial);

        // Restore original (in case we pulsed twice)
        ui.sharedMaterial = originalMaterialsSR[ui];

        Material mat1 = Game.I.materialHelper.GetPulseMaterial(pulseColor1);
        Material mat2 = pulseColor2 == PulseColor.NONE
            ? ui.sharedMaterial
            : Game.I.materialHelper.GetPulseMaterial(pulseColor2);
        if (period == 0)
            period = GConfig.I.uiColorPeriod;

        Material startMat = ui.sharedMaterial;

        // Launch animation
        for (int i = 0; i < nPulses; i++)
        {
            float t = 0;
            while (t < 1)
            {
                t += Time.deltaTime / period;
                float value = 1 - Mathf.Abs(t - .5f) * 2;

                if (oneSided)
                    ui.material = mat1;
                else
                    ui.material = value > .5f
                        ? mat1
                        : mat2;

                yield return null;
            }
        }

        // Restore
        ui.sharedMaterial = startMat;
    }

    /// <summary>
    /// Same pulse for an Image, using Image.material and recording into originalMaterialsImages.
    /// </summary>
    public IEnumerator PulseMaterialCO(Image ui, PulseColor pulseColor1, PulseColor pulseColor2 = PulseColor.NONE,
        float period = 0, int nPulses = 1, bool oneSided = true)
    {
        if (originalMaterialsImages == null)
            originalMaterialsImages = new Dictionary<Image, Material>();

        originalMaterialsImages.TryAdd(ui, ui.material);

        // Restore original (in case we pulsed twice)
        ui.material = originalMaterialsImages[ui];

        Material mat1 = Game.I.materialHelper.GetPulseMaterial(pulseColor1);
        Material mat2 = pulseColor2 == PulseColor.NONE
            ? ui.material
            : Game.I.materialHelper.GetPulseMaterial(pulseColor2);

        if (period == 0)
            period = GConfig.I.uiColorPeriod;

        Material start = ui.material;

        // Launch animation
        for (int i = 0; i < nPulses; i++)
        {
            float t = 0;
            while (t < 1)
            {
                t += Time.deltaTime / period;
                float value = 1 - Mathf.Abs(t - .5f) * 2;

                if (oneSided)
                {
                    ui.material = mat1;
                }
                else
                {
                    ui.material = value > .5f
                        ? mat1
                        : mat2;
                }

                yield return null;
            }
        }

        // Restore
        ui.material = start;
    }

    /// <summary>
    /// Pulse coroutines stop when the object is disabled, so both OnEnable and OnDisable put
    /// recorded originals back and forget them.
    /// </summary>
    protected virtual void OnEnable()
    {
        if (CONTINUOUS_ALIGN_TO_VIEW && Alignable)
            StartCoroutine(AlignCO());

        ResetAllMaterials();
    }

    private void OnDisable()
    {
        ResetAllMaterials();
    }

    /// <summary>
    /// Restores every recorded renderer and image, then clears both maps, so the next pulse records
    /// the current material anew.
    /// </summary>
    public void ResetAllMaterials()
    {
        if (originalMaterialsSR != null)
        {
            foreach (var pair in originalMaterialsSR)
            {
                ResetPulseMaterial(pair.Key);
            }
            originalMaterialsSR.Clear();   
        }

        if (originalMaterialsImages != null)
        {
            foreach (var pair in originalMaterialsImages)
            {
                ResetPulseMaterial(pair.Key);
            }
            originalMaterialsImages.Clear();
        }
    }
    protected void ResetPulseMaterial(Image image)
    {
        if (originalMaterialsImages == null)
            return;

        if (originalMaterialsImages.ContainsKey(image))
            image.material = originalMaterialsImages[image];
    }
    
    protected void ResetPulseMaterial(SpriteRenderer sr)
    {
        if (originalMaterialsSR == null)
            return;

        // A destroyed SpriteRenderer compares equal to null and is skipped.
        if (sr != null && originalMaterialsSR.ContainsKey(sr))
            sr.sharedMaterial = originalMaterialsSR[sr];
    }


    /// <summary>
    /// Shows the floored interpolated integer, e.g. 0 to 10 at t 0.55 shows 5; the final callback
    /// at 1 shows toNumber.
    /// </summary>
    public IEnumerator ToNumberCO(TextUI textUI, int fromNumber, int toNumber, float period = 1,
        AnimationCurve curve = null, Action onEnd = null)
    {
        yield return FromTo(period, (t) => { textUI.Text = Mathf.FloorToInt(Mathf.Lerp(fromNumber, toNumber, t)).ToString(); }, curve, onEnd);
    }
    
    /// <summary>
    /// The final callback always passes 1, whatever the curve gives at 1; callback and onEnd may be
    /// null.
    /// </summary>
    public IEnumerator FromTo(float period, Action<float> callback, AnimationCurve curve = null, Action onEnd = null, bool repeat = false)
    {
        float t = 0;
        while (t < 1)
        {
            t += Time.deltaTime / period;

            float value = t;
            if (curve != null)
                value = curve.Evaluate(t);

            callback?.Trigger(value);

            yield return null;

            if (repeat && t >= 1)
                t = 0;
        }

        callback?.Trigger(1);

        onEnd?.Trigger();
    }

    /// <summary>
    /// Searches this object and its ancestors for a UILayer only when the object has a parent, and
    /// retries on each access until one is found; with none, GAME is reported.
    /// </summary>
    protected InputEnabler.InputLayer uiInputLayer
    {
        get
        {
            if (uiLayer == null && transform.parent != null) uiLayer = GetComponentInParent<UILayer>();

            if (uiLayer == null)
                return InputEnabler.InputLayer.GAME;

            return uiLayer.layer;
        }
    }

    private UILayer uiLayer;

    public bool hoveringTP;

    /// <summary>
    /// Special focus blocks interaction unless ignoreInputBlocking is set; before Game.Ready
    /// everything is allowed; otherwise the InputEnabler decides for this element's layer, and
    /// ignoreInputBlocking overrides a refusal.
    /// </summary>
    public virtual bool CanInteract()
    {
        if (FocusGroupStatics.InSpecialFocus && !ignoreInputBlocking)
            return false;

        if (!Game.Ready)
            return true;

        return InputEnabler.Instance.CanInteract(uiInputLayer) || ignoreInputBlocking;
    }
}
