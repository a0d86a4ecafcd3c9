using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A change an effect makes to a scale: how much, and whether it is lucky (lowering the threat).
/// </summary>
[Serializable]
public class ScaleChange
{
    public ScaleDefinition scale;
    public int value;
    public bool lucky;
}

/// <summary>
/// What the scale effects do with their list of changes: the first change names the effect's scale and gem, and
/// every change is applied from where the effect takes place.
/// </summary>
public static class ScaleChangeListExtensions
{
    public static ScaleDefinition FirstScale(this List<ScaleChange> changes)
    {
        return changes.Count > 0 ? changes[0].scale : null;
    }

    public static ResourceType FirstGem(this List<ScaleChange> changes)
    {
        if (changes.Count == 0 || changes[0].scale == null) return null;
        return changes[0].scale.GetGem(changes[0].lucky);
    }

    public static int FirstValue(this List<ScaleChange> changes)
    {
        return changes.Count > 0 ? changes[0].value : 0;
    }

    public static void ApplyAll(this List<ScaleChange> changes, Transform from)
    {
        for (int i = 0; i < changes.Count; i++)
        {
            if (changes[i].scale != null)
                Game.I.scalesHandler.ApplyScaleChange(changes[i], 1, from);
        }
    }
}
