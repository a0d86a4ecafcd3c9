using UnityEngine;

/// <summary>
/// Sways an object back and forth along an axis around where it started (the side mists): the
/// offset is magnitude times the sine of time; a negative magnitude mirrors the sway.
/// </summary>
public class SineMove : MonoBehaviour
{
    public float magnitude = 0.2f;

    public float frequency = 0.5f;

    public Vector3 axis = Vector3.right;

    private Vector3 startLocalPos;

    private void Start()
    {
        startLocalPos = transform.localPosition;
    }

    private void Update()
    {
        float offset = Mathf.Sin(Time.time * frequency * 2f * Mathf.PI) * magnitude;
        transform.localPosition = startLocalPos + axis * offset;
    }
}
