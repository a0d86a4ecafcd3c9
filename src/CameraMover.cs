using System.Collections;
using UnityEngine;

/// <summary>
/// Moves the main camera over the village; GoToZeroPos brings it back above the village's centre.
/// </summary>
public class CameraMover : MonoBehaviour
{
    private static CameraMover instance;

    [Tooltip("Seconds a move takes when no duration is given")]
    public float defaultDuration = 0.5f;

    private Coroutine moveRoutine;

    /// <summary>
    /// The mover of the scene, made on the main camera when there is none.
    /// </summary>
    public static CameraMover Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<CameraMover>();
                if (instance == null)
                {
                    GameObject host = Game.I != null && Game.I.MainCamera != null
                        ? Game.I.MainCamera.gameObject
                        : new GameObject("CameraMover");
                    instance = host.AddComponent<CameraMover>();
                }
            }
            return instance;
        }
    }

    /// <summary>
    /// A negative duration takes the default one; 0 moves at once.
    /// </summary>
    public void GoToZeroPos(float duration)
    {
        if (duration < 0f)
        {
            duration = defaultDuration;
        }
        Transform camTr = Game.I != null && Game.I.MainCamera != null ? Game.I.MainCamera.transform : transform;
        Vector3 target = camTr.position;
        Vector3 world = Game.I != null && Game.I.WorldTransform != null ? Game.I.WorldPos : Vector3.zero;
        target.x = world.x;
        target.y = world.y;
        if (moveRoutine != null)
        {
            StopCoroutine(moveRoutine);
            moveRoutine = null;
        }
        if (duration <= 0f)
        {
            camTr.position = target;
            return;
        }
        moveRoutine = StartCoroutine(MoveCO(camTr, target, duration));
    }

    private IEnumerator MoveCO(Transform camTr, Vector3 target, float duration)
    {
        Vector3 from = camTr.position;
        float t = 0f;
        while (t < duration)
        {
            t += Time.deltaTime;
            camTr.position = Vector3.Lerp(from, target, Mathf.Clamp01(t / duration));
            yield return null;
        }
        camTr.position = target;
        moveRoutine = null;
    }
}
