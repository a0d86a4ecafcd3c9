/*
 * Gives the tree props under this object sprites for the current season, or for a season passed to
 * ForceSeasonSprites, and starts or stops burning effects on them. Every sprite change goes
 * through AssignSprites, which finds the tree props once and then reuses them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class ChangeForest : MonoBehaviour
{
    public SpritesList chosenSprites;

    WorldProp[] worldProps;

    public void Start()
    {
        chosenSprites = Game.I.yearController.currentTreeSprites;

        if (!chosenSprites.HasElements())
        {
            return;
        }
        Trigger();
    }
    public void Trigger()
    {
        if (chosenSprites == null)
        {
            chosenSprites = Game.I.yearController.currentTreeSprites;
        }
        AssignSprites(chosenSprites);
    }

    void AssignSprites(SpritesList list)
    {
        // The props are cached on first use, so tree props added as children later are not
        // updated.
        if (worldProps == null)
        {
            WorldProp[] props = transform.GetComponentsInChildren<WorldProp>();
            worldProps = props.Where(x => x.name.Contains("TreePivot")).ToArray();
        }

        foreach (WorldProp prop in worldProps)
        {
            List<Sprite> chlist;
            // With two or more lists, the cosmetic roll at 0.25 picks the second list and
            // otherwise the first; lists after the second are never used.
            if (list.Count == 1)
            {
                chlist = list[0];
            }
            else
            {
                bool choice = CRandom.I.RollCosmetic(0.25f);
                chlist = list[choice ? 1 : 0];
            }
            foreach (SpriteRenderer sr in prop.GetComponentsInChildren<SpriteRenderer>())
            {
                // Index 0 is the tree sprite and index 1 the bottom sprite, so a renderer whose
                // name has both Tree and Bottom ends with index 1.
                if (sr.gameObject.name.Contains("Tree"))
                {
                    sr.sprite = chlist[0];
                    if (sr.gameObject.name.Contains("Bottom"))
                    {
                        sr.sprite = chlist[1];
                    }
                }
            }
        }
    }


    /// <summary>
    /// Force sprites function.
    /// </summary>
    public void ForceSeasonSprites(Season season)
    {
        AssignSprites(Game.I.yearController.LoadSeasonSprites(season, "Tree"));
    }

    public void SetBurning(bool choice, bool instant = false)
    {
        // Spawns one burning effect for each SpecialFXTarget; passing false clears all their
        // effects, at once when instant is set.
        if (choice)
        {
            foreach (SpecialFXTarget sfxt in transform.GetComponentsInChildren<SpecialFXTarget>())
            {
                sfxt.AddFX(Game.I.specialFXHandler.SpawnFX(Game.I.specialFXHandler.burningTreeFX));
            }
        }
        else
        {
            foreach (SpecialFXTarget sfxt in transform.GetComponentsInChildren<SpecialFXTarget>())
            {
                sfxt.ClearFXs(instant);
            }
        }
    }
}
