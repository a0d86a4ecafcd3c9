/*
 * Jitters the object's local position on x and y each frame, within plus or minus magnitude of
 * where it stood when shaking began. Stopping puts it back there.
 */
using UnityEngine;

/// <summary>
/// Shakes an object around its resting place while shaking (the volcano before it erupts).
/// </summary>
public class Shaker : MonoBehaviour
{
    public float magnitude = 0.03f;

    public bool IsShaking { get; private set; }

    private Vector3 restLocalPos;

    public void StartShaking()
    {
        // Only the first start records the rest position. A repeated start would otherwise take a
        // shaken offset as the new rest.
        if (!IsShaking)
        {
            restLocalPos = transform.localPosition;
        }
        IsShaking = true;
    }

    public void StopShaking()
    {
        if (IsShaking)
        {
            // Restored only when shaking, so a stop without a start leaves the position alone.
            transform.localPosition = restLocalPos;
        }
        IsShaking = false;
    }

    private void Update()
    {
        if (!IsShaking)
        {
            return;
        }
        Vector3 offset = new Vector3(CRandom.I.FloatCosmetic(-1f, 1f), CRandom.I.FloatCosmetic(-1f, 1f), 0f) * magnitude;
        transform.localPosition = restLocalPos + offset;
    }
}
