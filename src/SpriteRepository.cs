/*
 * Finds a sprite by name in a Resources sprite sheet and loads each sheet only once into a static
 * cache. Names are compared without regard to case, and the method returns null when no sprite
 * matches.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpriteRepository
{
    public static Dictionary<string, Sprite[]> dict = new Dictionary<string, Sprite[]>();
    public static Sprite GetSpriteFromSheet(string atlasName, string spriteName)
    {
        spriteName = spriteName.ToLower();

        Sprite[] res;
        if (!dict.TryGetValue(atlasName, out res))
        {
            dict[atlasName] = Resources.LoadAll<Sprite>(atlasName);
        }
        foreach (var sp in dict[atlasName])
        {
            if (sp == null)
                continue;
            if (sp.name.ToLower() == spriteName)
            {
                return sp;
            }
        }
        return null;
    }
}
