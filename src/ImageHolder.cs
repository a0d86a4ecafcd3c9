/*
 * Lets code that works through SpriteHolder read and set the sprite of a UI Image.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A SpriteHolder for a UI Image.
/// </summary>
[System.Serializable]
public class ImageHolder : SpriteHolder
{
    public Image image;

    public ImageHolder(Image image)
    {
        this.image = image;
    }

    public override void SetSprite(Sprite sprite)
    {
        image.sprite = sprite;
    }

    public override Sprite GetSprite()
    {
        // A missing or destroyed Image compares equal to null under Unity's overloaded ==, so it
        // reads as no sprite instead of throwing.
        if (image == null)
        {
            return null;
        }
        return image.sprite;
    }
}
