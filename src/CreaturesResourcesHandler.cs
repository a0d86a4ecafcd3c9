using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the creature resources of the stock (villagers, animals, machines) equal to the creatures
/// of the village: each counts the living creatures of its definition, less the ones marked to be
/// killed.
/// </summary>
public class CreaturesResourcesHandler : MonoBehaviour
{
    public void UpdateResourceValues()
    {
        if (Game.I == null || Game.I.creaturesHandler == null || Game.I.resourcesHandler == null)
        {
            return;
        }
        List<CreatureDefinition> defs = Game.I.creaturesHandler.GetAllDefinitions();
        for (int i = 0; i < defs.Count; i++)
        {
            CreatureDefinition def = defs[i];
            if (def.resourceDef == null || Game.I.resourcesHandler.GetResourceContainer(def.resourceDef) == null)
            {
                continue;
            }
            int count = 0;
            foreach (Creature c in Game.I.creaturesHandler.GetCreaturesOfDefinition(def))
            {
                if (c.IsAlive && !c.IsMarkedForAnimatedKilling)
                {
                    count++;
                }
            }
            Game.I.resourcesHandler.ForceTo(def.resourceDef, count);
        }
    }
}
