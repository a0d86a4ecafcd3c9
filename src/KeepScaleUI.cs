/*
 * Each LateUpdate, once the game is ready, sets a uniform local scale from the camera zoomer,
 * using the clamped value when the shared flag is on. In a test scene the component disables
 * itself.
 */
using Cat.Localization;
using UnityEngine;

public class KeepScaleUI : AbstractVisualKeeper
{
    public static bool CLAMP_TO_VISIBLE = false;

    private Ref<Transform> transformRef;

    void LateUpdate()
    {
        if (!Game.Ready) { return; }

        if (Game.I.TEST_SCENE)
        {
            enabled = false;
            return;
        }

        if (transformRef.isNull)
        {
            transformRef.Set(transform);
        }

        if (CLAMP_TO_VISIBLE)
        {
            transformRef.r.localScale = Vector3.one * Game.I.cameraZoomer.ZoomScale_ClampedToVisible;
        }
        else
        {
            transformRef.r.localScale = Vector3.one * Game.I.cameraZoomer.ZoomScaleUnclamped;
        }
    }
}
