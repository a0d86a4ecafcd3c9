/*
 * Keeps a set of traits without duplicates. When a prefab is set, it also keeps one cloned icon
 * per trait under this transform, added and removed together with the trait. AssignTraits replaces
 * the whole set. Adding and removing don't change visibility, so CheckShow has to be called
 * afterwards to show or hide the area.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The traits of a game element: one icon per trait (clones of traitIconPrefab when there is one),
/// shown only while there are traits.
/// </summary>
public class TraitsAreaUI : GameUIElement
{
    public TraitIconUI traitIconPrefab;

    private readonly List<ParameterizedTrait> traits = new List<ParameterizedTrait>();
    private readonly Dictionary<ParameterizedTrait, TraitIconUI> icons = new Dictionary<ParameterizedTrait, TraitIconUI>();

    public void AssignTraits(IEnumerable<ParameterizedTrait> newTraits)
    {
        // This loop iterates a copy, because RemoveTrait takes items out of traits and enumerating
        // the list itself would throw.
        foreach (var tr in new List<ParameterizedTrait>(traits))
        {
            RemoveTrait(tr);
        }
        if (newTraits == null)
        {
            return;
        }
        foreach (var tr in newTraits)
        {
            AddTrait(tr);
        }
    }

    public void AddTrait(ParameterizedTrait tr)
    {
        // Null and already present traits are ignored, so a trait repeated in newTraits gets one
        // icon.
        if (tr == null || traits.Contains(tr))
        {
            return;
        }
        traits.Add(tr);
        if (traitIconPrefab != null)
        {
            TraitIconUI icon = traitIconPrefab.Clone(transform);
            icon.SetActive(true);
            icon.Assign(tr);
            icons[tr] = icon;
        }
    }

    public void RemoveTrait(ParameterizedTrait tr)
    {
        // Remove's result doubles as the membership check. A trait added while there was no prefab
        // has no icon, so it only leaves the list.
        if (tr == null || !traits.Remove(tr))
        {
            return;
        }
        TraitIconUI icon;
        if (icons.TryGetValue(tr, out icon))
        {
            icons.Remove(tr);
            if (icon != null)
            {
                Destroy(icon.gameObject);
            }
        }
    }

    public bool HasTraits()
    {
        return traits.Count > 0;
    }

    /// <summary>
    /// Shown with traits, hidden without.
    /// </summary>
    public void CheckShow()
    {
        Show(HasTraits());
    }
}
