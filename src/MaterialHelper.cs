/*
 * Hands out one material per pulse colour. Each is built on the first request and reused after
 * that. ColorOf maps each colour to a Unity colour, and it can also be called on its own.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The materials of the pulses, one per colour, made on first use (plain materials of that colour).
/// </summary>
public class MaterialHelper : MonoBehaviour
{
    private readonly Dictionary<PulseColor, Material> pulseMaterials = new Dictionary<PulseColor, Material>();

    public Material GetPulseMaterial(PulseColor pulseColor)
    {
        Material mat;
        // An entry whose material was destroyed compares equal to null under Unity's ==, so it is
        // rebuilt and overwritten in the cache.
        if (!pulseMaterials.TryGetValue(pulseColor, out mat) || mat == null)
        {
            mat = new Material((Shader)null);
            mat.name = "Pulse_" + pulseColor;
            mat.color = ColorOf(pulseColor);
            pulseMaterials[pulseColor] = mat;
        }
        return mat;
    }

    public static Color ColorOf(PulseColor pulseColor)
    {
        switch (pulseColor)
        {
            case PulseColor.Yellow:
                return Color.yellow;
            case PulseColor.Red:
                return Color.red;
            case PulseColor.Green:
                return Color.green;
            case PulseColor.White:
                return Color.white;
            // Any PulseColor value not listed gets Color.clear, with every component zero.
            default:
                return Color.clear;
        }
    }
}
