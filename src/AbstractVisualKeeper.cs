using UnityEngine;

/// <summary>
/// Base of the components that keep a visual aspect of a UI element (position, scale, rotation,
/// pixel-perfect placement) steady whatever the camera does.
/// </summary>
public abstract class AbstractVisualKeeper : MonoBehaviour
{
}
