using UnityEngine;

/// <summary>
/// The background of the sky screen; it keeps the colour it is given.
/// </summary>
public class BackSky : MonoBehaviour
{
    public Color color = Color.white;
}
