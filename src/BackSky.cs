using UnityEngine;

/// <summary>
/// The background of the sky screen.
/// </summary>
public class BackSky : MonoBehaviour
{
}
