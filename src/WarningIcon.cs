using UnityEngine;

/// <summary>
/// An icon that warns of something new (a hint to read): shown while the warning is on.
/// </summary>
public class WarningIcon : MonoBehaviour
{
}
