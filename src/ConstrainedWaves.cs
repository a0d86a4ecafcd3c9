/*
 * Bobs the object up and down around its start position each frame, snapping the result through
 * ViewGrid.Align.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ConstrainedWaves : MonoBehaviour
{
    public float magnitude = 1f;
    public int frequency = 2;
    public float phase = 5f;

    Vector3 startPos;

    void Start()
    {
        startPos = transform.position;
        StartCoroutine("UpdateCoroutine");
    }

    IEnumerator UpdateCoroutine()
    {
        while (true)
        {
            // The x term offsets the wave by horizontal position; with phase 5, frequency 2,
            // magnitude 1, x 0.1 and time 0, the offset is sin(1) ≈ 0.84 up.
            Vector3 newPos = startPos + Vector3.up * (Mathf.Sin((Time.time + transform.position.x * phase) * frequency) * magnitude);

            transform.position = ViewGrid.Align(newPos, true);
            yield return null;
        }
    }
}
