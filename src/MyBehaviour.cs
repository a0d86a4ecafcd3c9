/*
 * MonoBehaviour with setters that replace one world-position axis and keep the other two, since
 * Transform.position returns a copy that must be written back.
 */
using FullInspector;
using UnityEngine;

public class MyBehaviour : MonoBehaviour
{
    public void SetX(float x)
    {
        Vector3 pos = transform.position;
        pos.x = x;
        transform.position = pos;
    }

    public void SetY(float y)
    {
        Vector3 pos = transform.position;
        pos.y = y;
        transform.position = pos;
    }

    public void SetZ(float z)
    {
        Vector3 pos = transform.position;
        pos.z = z;
        transform.position = pos;
    }
}
