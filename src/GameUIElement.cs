/*
 * Base for RectTransform-based game UI elements: it lazily creates its PixelUITransform and
 * RectTransform references, records an idle anchored position, and plays a squash effect on an
 * icon through a SquashPP component.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GameUIElement : GameVisualElement
{
    [SerializeField]
    protected RectTransform uiRectTr;

    public override PixelTransform pixelTransform
    {
        get
        {
            // The PixelUITransform is added on first access only; later reads return the stored
            // reference.
            if (!_pixelTransform.isSet) {
                _pixelTransform.Set(gameObject.AddComponent<PixelUITransform>());
            }

            return _pixelTransform.reference;
        }
    }

    protected virtual void StartApocalypse() { }

    #region rect transform accessor
    public RectTransform RectTr
    {
        get
        {
            return uiRectTr;
        }
    }
    #endregion


    public virtual void Awake() { }
    public virtual void OnDestroy() { }

    public Vector2 GetAnchoredPos()
    {
        // uiRectTr is filled from the object's own RectTransform when not assigned in the
        // inspector.
        if (uiRectTr == null) {
            uiRectTr = GetComponent<RectTransform>();
        }

        return uiRectTr.anchoredPosition;
    }


    protected Vector3 idlePosition;
    public virtual void SetIdlePosition(Vector3 p)
    {
        this.idlePosition = p;

        SetPos(idlePosition, moving: false);
    }
    public void RegisterCurrentPosition()
    {
        if (uiRectTr == null) {
            uiRectTr = GetComponent<RectTransform>();
        }

        // The current anchored position becomes the idle position and is applied again without
        // movement.
        SetIdlePosition(uiRectTr.anchoredPosition);
    }

    #region Squash It!
    public void SquashIt(Image icon, Image bg = null)
    {
        // Runs without regeneration, so the icon keeps its current size and start scale.
        StartCoroutine(SquashItCO(icon, bg));
    }

    public IEnumerator SquashItCO(Image icon, Image bg, bool regenerate = false)
    {
        // SquashPP is added on first squash and reused; each call rebinds the images, restores it
        // and then waits for its trigger coroutine.
        var squashPP = this.GetOrAddComponent<SquashPP>();

        squashPP.iconImage = icon;
        squashPP.borderImage = bg;

        if (regenerate) {
            icon.ForceNativeSize();
            squashPP.RegenerateStartScale();
        }

        squashPP.Restore();

        yield return squashPP.TriggerCO();
    }
    #endregion Squash It!
}
