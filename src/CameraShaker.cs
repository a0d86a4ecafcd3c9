using UnityEngine;

/// <summary>
/// The camera's shaking pivot: the point the view looks from (props on the sea spawn relative to
/// it).
/// </summary>
public class CameraShaker : MonoBehaviour
{
}
