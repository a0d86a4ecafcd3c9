/*
 * Keeps an exact position alongside the transform: SetPos and SetLocalPos store the value in
 * smoothPos or smoothLocalPos and write it as is while moving, or ViewGrid-aligned when settled.
 * Grid helpers first adjust depth through the game grid when the game is ready. Static variants
 * snap any GameObject without storing an exact value.
 */
using UnityEngine;

public class PixelTransform : MonoBehaviour
{
    public static bool HALF_PIXEL_ON_SNAP = false;
        
    public Vector3 smoothPos;
    public Vector3 smoothLocalPos;

    /// <summary>
    /// Set in Awake, and on demand in case a setter runs before Awake.
    /// </summary>
    private Ref<Transform> cachedTransform;

    private void Awake()
    {
        cachedTransform.Set(transform);
    }

    public virtual void SetPos(Vector3 p, bool moving = false)
    {
        if (!cachedTransform.isSet)
            cachedTransform.Set(transform);
        
        smoothPos = p;

        if (moving)
            cachedTransform.reference.position = smoothPos;
        else
            cachedTransform.reference.position = ViewGrid.Align(smoothPos, HALF_PIXEL_ON_SNAP);
    }
    
    public virtual void SetLocalPos(Vector3 p, bool moving = false)
    {
        if (!cachedTransform.isSet)
            cachedTransform.Set(transform);
        
        smoothLocalPos = p;

        if (moving)
            cachedTransform.reference.localPosition = smoothLocalPos;
        else
            cachedTransform.reference.localPosition = ViewGrid.Align(smoothLocalPos, HALF_PIXEL_ON_SNAP);
    }

    public void SetOnGridPos(Vector3 p, int extraPixelDepth)
    {
        // The depth fix is skipped before Game.Ready or without a grid, so the position is only
        // aligned.
        if (Game.Ready && Game.I.grid)
            p = Game.I.grid.FixPosDepthOnGrid(p, extraPixelDepth);

        SetPos(p);
    }

    public static void SetOnGridPosST(GameObject g, Vector3 p, int extraPixelDepth)
    {
        if (Game.Ready && Game.I.grid)
            p = Game.I.grid.FixPosDepthOnGrid(p, extraPixelDepth);

        SetPosST(g, p);
    }

    public static void SetPosST(GameObject g, Vector3 p)
    {
        g.transform.position = ViewGrid.Align(p, HALF_PIXEL_ON_SNAP);
    }
    
    public static void SetLocalPosST(GameObject g, Vector3 p)
    {
        g.transform.localPosition = ViewGrid.Align(p, HALF_PIXEL_ON_SNAP);
    }
}
