using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Variants of a set of sprites (a season's trees): each variant is a list of sprites, such as a
/// tree's top and its bottom.
/// </summary>
[Serializable]
public class SpritesList
{
    [Serializable]
    public class Variant
    {
        public List<Sprite> sprites = new List<Sprite>();
    }

    public List<Variant> variants = new List<Variant>();

    public List<Sprite> this[int index]
    {
        get { return variants[index].sprites; }
    }

    public int Count
    {
        get { return variants.Count; }
    }

    public bool HasElements()
    {
        return variants != null && variants.Count > 0;
    }
}
