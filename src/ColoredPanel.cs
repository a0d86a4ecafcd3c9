using UnityEngine;

/// <summary>
/// A plain coloured area (the sea behind the tiles): it keeps its colour and hands it to its
/// sprite renderer, when it has one.
/// </summary>
public class ColoredPanel : MonoBehaviour
{
    public void SetColor(Color newColor)
    {
        SpriteRenderer sr = GetComponent<SpriteRenderer>();
        if (sr != null)
        {
            sr.color = newColor;
        }
    }
}
