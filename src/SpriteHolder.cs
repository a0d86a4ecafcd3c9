using UnityEngine;

/// <summary>
/// Something that shows one sprite (a SpriteRenderer, a UI Image): animations set its sprite
/// through it without knowing which.
/// </summary>
[System.Serializable]
public abstract class SpriteHolder
{
    public abstract void SetSprite(Sprite sprite);

    public abstract Sprite GetSprite();
}
