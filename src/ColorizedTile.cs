using UnityEngine;

/// <summary>
/// A tile whose colours are set in layers (0 the base, 1 the details such as the waves). Each
/// layer keeps its colour and hands it to its sprite renderer, when it has one.
/// </summary>
public class ColorizedTile : MonoBehaviour
{
    public SpriteRenderer[] layerRenderers = new SpriteRenderer[0];

    public Color[] layerColors = { Color.white, Color.white };

    /// <summary>
    /// With keepAlpha the layer keeps its own transparency.
    /// </summary>
    public void SetColor(Color color, int layer = 0, bool keepAlpha = false)
    {
        if (layer < 0)
        {
            return;
        }
        if (layer >= layerColors.Length)
        {
            Color[] grown = new Color[layer + 1];
            for (int i = 0; i < grown.Length; i++)
            {
                grown[i] = i < layerColors.Length ? layerColors[i] : Color.white;
            }
            layerColors = grown;
        }
        if (keepAlpha)
        {
            color.a = layerColors[layer].a;
        }
        layerColors[layer] = color;
        if (layerRenderers != null && layer < layerRenderers.Length && layerRenderers[layer] != null)
        {
            layerRenderers[layer].color = color;
        }
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }
}
