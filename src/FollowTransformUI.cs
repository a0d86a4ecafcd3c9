using UnityEngine;

/// <summary>
/// Keeps its object on a transform of the world (plus an offset), moving a step each frame or
/// jumping there; with keepInsideScreen it stays within the screen.
/// </summary>
public class FollowTransformUI : MonoBehaviour
{
    public bool keepInsideScreen = true;

    /// <summary>
    /// The part of the way covered each frame when stepping.
    /// </summary>
    public float step = 0.5f;

    public Transform Following { get; private set; }

    public Vector3 Offset { get; private set; }

    private bool noStep;

    public void SetFollowing(Transform followTr, Vector3 offset, bool noStep)
    {
        Following = followTr;
        Offset = offset;
        this.noStep = noStep;
        if (followTr != null)
        {
            transform.position = Target();
        }
    }

    private Vector3 Target()
    {
        Vector3 p = Following.position + Offset;
        if (keepInsideScreen)
        {
            p.x = Mathf.Clamp(p.x, 0, Screen.width);
            p.y = Mathf.Clamp(p.y, 0, Screen.height);
        }
        return p;
    }

    private void LateUpdate()
    {
        if (Following == null)
        {
            return;
        }
        transform.position = noStep ? Target() : Vector3.Lerp(transform.position, Target(), step);
    }
}
