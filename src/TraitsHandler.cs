using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Knows every trait definition (Game.I.traitsHandler), and the few traits the rules name. It reads
/// them from DataLoader on first use.
/// </summary>
public class TraitsHandler : MonoBehaviour
{
    public const string CROP_TRAIT = "Crop_BuildingTrait";

    private List<TraitDefinition> allTraits;
    private TraitDefinition cropTrait;

    public TraitDefinition CropTrait
    {
        get
        {
            Initialise();
            return cropTrait;
        }
    }

    private void Awake()
    {
        Initialise();
    }

    /// <summary>
    /// Reads the traits once; later calls do nothing.
    /// </summary>
    public void Initialise()
    {
        if (allTraits != null) return;
        allTraits = DataLoader.LoadAllTraitDefinitions();
        cropTrait = allTraits.Find(x => string.Equals(x.name, CROP_TRAIT, System.StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// The handler's own list; do not change it.
    /// </summary>
    public List<TraitDefinition> GetAllTraits_NoAlloc()
    {
        Initialise();
        return allTraits;
    }
}
