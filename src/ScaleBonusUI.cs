/*
 * Tracks a set of gem resources and shows them on the child ValuedIconUI slots, one slot per
 * resource type with its summed max value; each change redraws every slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ScaleBonusUI : MonoBehaviour
{        
    private List<Resource> scaleGems = new List<Resource>();
    private ValuedIconUI[] uis;

    public void AddScaleBonus(Resource scaleGem)
    {
        // Adding an equal resource again is ignored, so each one counts once.
        if (this.scaleGems.Contains(scaleGem))
            return;
        this.scaleGems.Add(scaleGem);
        this.Refresh();
    }

    public void RemoveScaleBonus(Resource scaleGem)
    {
        this.scaleGems.Remove(scaleGem);
        this.Refresh();
    }

    public void Clear()
    {
        this.scaleGems.Clear();
        this.Refresh();
    }

    private void Refresh()
    {
        if (this.uis == null)
            this.uis = this.GetComponentsInChildren<ValuedIconUI>(true);

        // For example, two gems of one type with max 2 and 3 plus one of another type with max 1
        // fill two slots showing 5 and 1 and hide the rest. There must be at least as many slots
        // as distinct types.
        var gemBonusGroup = this.scaleGems.GroupBy(g => g.type.ID).ToArray();
        var i = 0;
        foreach (var gem in gemBonusGroup)
        {
            var resourceType = gem.First().type;
            var sum = gem.Sum(x => x.max);
            this.uis[i].SetIcon(resourceType.sprite);
            this.uis[i].SetNumber(sum);
            this.uis[i].Show();
            i++;
        }
        for (i = gemBonusGroup.Length; i < this.uis.Length; i ++)
        {
            this.uis[i].Hide();
        }
    }

    public bool HasBonuses()
    {
        return this.scaleGems.Count > 0;
    }
}
