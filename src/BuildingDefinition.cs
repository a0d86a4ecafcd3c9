using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A kind of building: what it costs, what it takes and gives (its resource exchanges), how it is
/// worked, where it can stand and the building traits that change its output.
/// </summary>
public class BuildingDefinition : GameElementDefinition
{
    /// <summary>
    /// Where the workers of the building stand while they work.
    /// </summary>
    public enum WorkPositioning
    {
        AtTerrain,
        Hunting,
        InOutFlow,
        Inside,
        Herding
    }

    /// <summary>
    /// The exchanges of the definition that are available in this game (their resources belong to
    /// active expansions), built on first use; Clear forgets them after the data changed.
    /// </summary>
    public class ExchangesCache
    {
        private readonly BuildingDefinition owner;
        private List<ResourceExchange> item;

        public ExchangesCache(BuildingDefinition owner)
        {
            this.owner = owner;
        }

        public List<ResourceExchange> Item
        {
            get
            {
                if (item == null)
                {
                    item = new List<ResourceExchange>();
                    if (owner.resourceExchanges != null)
                    {
                        for (int i = 0; i < owner.resourceExchanges.Length; i++)
                        {
                            if (IsAvailable(owner.resourceExchanges[i])) item.AddRange(Expanded(owner.resourceExchanges[i]));
                        }
                    }
                }
                return item;
            }
        }

        public void Clear()
        {
            item = null;
        }

        /// <summary>
        /// An exchange taking a trait or class resource stands for one exchange per resource type
        /// that carries it (a house fed with FoodBasic eats Fish or Berries).
        /// </summary>
        private static List<ResourceExchange> Expanded(ResourceExchange exchange)
        {
            List<ResourceExchange> result = new List<ResourceExchange> { exchange };
            for (int i = 0; i < exchange.inputResources.Length; i++)
            {
                ResourceType type = exchange.inputResources[i].type;
                if (!type.IsTraitOrClass) continue;
                List<ResourceExchange> expanded = new List<ResourceExchange>();
                foreach (var ex in result)
                {
                    foreach (var expType in ResourceType.ExpandTypeIntoCache(type).LWhere(t => t.MatchesExpansions))
                    {
                        ResourceExchange copy = new ResourceExchange
                        {
                            inputResources = ex.inputResources.Select(Resource.Copy).ToArray(),
                            outputResources = ex.outputResources,
                            nProductionStages = ex.nProductionStages
                        };
                        copy.inputResources[i].type = expType;
                        expanded.Add(copy);
                    }
                }
                result = expanded;
            }
            return result;
        }

        private static bool IsAvailable(ResourceExchange exchange)
        {
            if (exchange == null) return false;
            return AllMatchExpansions(exchange.inputResources) && AllMatchExpansions(exchange.outputResources);
        }

        private static bool AllMatchExpansions(Resource[] resources)
        {
            if (resources == null) return true;
            for (int i = 0; i < resources.Length; i++)
            {
                if (resources[i] == null || resources[i].type == null || !resources[i].type.MatchesExpansions) return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Logs how each trait and modifier changes the building outputs.
    /// </summary>
    public const bool DEBUG_OUT_RESOURCE_COMPOSITION = false;

    [Header("Building")]
    public BuildingTrait[] traits = new BuildingTrait[0];
    public BuildingFamily Family = BuildingFamily.Production;
    public BuildingType buildingType1;
    public BuildingType2 buildingType2;
    public BuildingSpecialCategory specialCategory;
    public ProductionType productionType = ProductionType.Products;
    public int Hitpoints = 3;

    [Header("Building it")]
    public List<Resource> buildCost = new List<Resource>();
    public int buildTurns = 1;
    public WorkAction BuildAction = WorkAction.Build;
    public int BuildWorkersNumber = 1;
    public CreatureDefinition BuildWorkerDef;
    public bool BuildsAutonomously;
    public bool IsPlanted;
    public int MaxBuildingStages = 1;
    public List<Resource> DismantlingResources = new List<Resource>();
    public List<Resource> RepairingResources = new List<Resource>();
    [Tooltip("Where the building can stand; null stands anywhere.")]
    [SerializeField]
    private BuildableOnTerrain_BuildingTrait buildableOn;
    public bool CanAutoBuildPavement;
    public TerrainDefinition autoChangeTerrain;
    public BuildingDefinition unlockedWithBuilding;
    [Tooltip("The research tier where the building is researched; 0: known without research.")]
    public int researchTier;

    [Header("Production")]
    public ResourceExchange[] resourceExchanges = new ResourceExchange[0];
    public bool autoChangeExchanges;
    public int neededWorkersMin = 1;
    public bool IsProfessional;
    public JobDefinition jobDefinition;
    public ClassDefinition classDefinition;
    public bool IsHuntingBuilding;
    public bool HasCreaturesInsideAsX;
    public bool IsSelfDepleting;
    public int DepletionCap;
    public bool AutoDestroysOnDepletion;
    public bool AutoRuinsOnDepletion;
    [Tooltip("Storage this building adds to the village's resource cap.")]
    public int resourceCap;
    public CreatureDefinition producedMachineDef;
    public Vector2 producedMachineSlot;
    public WorkAction CustomAction = WorkAction.NONE;
    public string specialCreatureActionKey = "";
    public bool isFakeForAction;
    [Tooltip("The trait named when production is blocked.")]
    [SerializeField]
    private ParameterizedTrait errorTrait;

    [Header("Tasks")]
    public TaskEffectType taskEffectType;
    public List<Resource> taskEndOutput = new List<Resource>();

    [Header("Dwelling")]
    [Tooltip("Creatures living here; null for villagers.")]
    public CreatureDefinition dwellingCreature;
    public RaceDefinition dwellingRace;
    public int dwellingCapacity;
    public bool isElderHome;

    [Header("Work and view")]
    public WorkPositioning workPositioning = WorkPositioning.AtTerrain;
    public bool worksHiddenInside;
    public ResourceType worksOnBuildingProducing;
    public TerrainDefinition worksOnTerrain;
    public TerrainTrait worksOnTerrainWithTrait;
    public Vector2[] workOffsets = new Vector2[0];
    public Vector2[] workOffsets2 = new Vector2[0];
    public AnimChoice[] overridenWorkAnims = new AnimChoice[0];
    public Vector2[] workOffsets3 = new Vector2[0];
    public Vector2[] workOffsets4 = new Vector2[0];
    public Vector2 workWaitOffset;
    public Vector2 entranceOffset;
    public Vector2[] InnerGraphicsPivots = new Vector2[0];
    public bool flagEnterable;
    public bool flagWalkable;
    public bool AffectedByWind;
    public Vector2 smokePosition;
    public float smokeRate;
    public Gradient smokeGradient;
    public GameObject ActiveFX;
    public AudioClip[] workingClips = new AudioClip[0];

    [NonSerialized]
    private ExchangesCache exchangesCache;

    public override GameDefinitionType DefType => GameDefinitionType.BuildingDefinition;

    protected override TraitDefinition[] DefaultTraits => traits;

    #region Kinds

    public bool IsDwelling() => Family == BuildingFamily.Dwelling;

    public bool IsPipDwelling() => IsDwelling() && !isElderHome && (dwellingCreature == null || dwellingCreature.isPip);

    /// <summary>
    /// A dwelling of living creatures other than villagers (animals).
    /// </summary>
    public bool IsLifeDwelling() => IsDwelling() && dwellingCreature != null && !dwellingCreature.isPip && !dwellingCreature.isMachine;

    public bool IsClassBuilding() => classDefinition != null;

    /// <summary>
    /// The creature an animal dwelling spawns (its dwellers).
    /// </summary>
    public CreatureDefinition spawnedCreatureDefinition => dwellingCreature;

    public bool IsForElder() => isElderHome || specialCategory == BuildingSpecialCategory.Elder;

    public bool IsTask() => productionType == ProductionType.Task || buildingType1 == BuildingType.Task;

    public bool NeedsWorkers() => neededWorkersMin > 0;

    public ActionCost BuildCost => new ActionCost(buildTurns, buildCost);

    /// <summary>
    /// The trait named when production is blocked, or null.
    /// </summary>
    public ParameterizedTrait traitForError => errorTrait != null && errorTrait.trait != null ? errorTrait : null;

    public int ActualResourceCap => resourceCap + ValueFromTraits<StorageModifier_BuildingTrait>();

    #endregion

    #region Terrain

    /// <summary>
    /// The trait telling where the building can stand; a definition without one stands anywhere.
    /// </summary>
    public BuildableOnTerrain_BuildingTrait buildableTrait
    {
        get
        {
            if (buildableOn != null) return buildableOn;
            for (int i = 0; i < traits.Length; i++)
            {
                BuildableOnTerrain_BuildingTrait t = traits[i] as BuildableOnTerrain_BuildingTrait;
                if (t != null) return t;
            }
            if (anywhere == null)
            {
                anywhere = CreateInstance<BuildableOnTerrain_BuildingTrait>();
                anywhere.name = "BuildableAnywhere";
            }
            return anywhere;
        }
    }

    private static BuildableOnTerrain_BuildingTrait anywhere;

    public bool CanBuildOn(MapTerrain terrain)
    {
        return buildableTrait.CanBuildOn(terrain);
    }

    /// <summary>
    /// Hover help: the map overlay of the cells the traits look at is drawn by the grid view, which
    /// this build does not draw; the traits that would be shown are marked as encountered.
    /// </summary>
    public void ShowTraitsOnMap(MapTerrain terrain)
    {
        for (int i = 0; i < traits.Length; i++)
        {
            if (traits[i] != null && traits[i].VisualizedOnTerrain) traits[i].SetEncountered();
        }
    }

    #endregion

    #region Exchanges

    public ExchangesCache AvailableResourceExchangesList
    {
        get
        {
            if (exchangesCache == null) exchangesCache = new ExchangesCache(this);
            return exchangesCache;
        }
    }

    public int NAvailableResourceExchanges => AvailableResourceExchangesList.Item.Count;

    public bool HasExchanges => NAvailableResourceExchanges > 0;

    public bool HasMultipleExchanges() => NAvailableResourceExchanges > 1;

    private ResourceExchange Exchange(int exchangeId)
    {
        List<ResourceExchange> list = AvailableResourceExchangesList.Item;
        if (exchangeId < 0 || exchangeId >= list.Count) return null;
        return list[exchangeId];
    }

    /// <summary>
    /// The exchange is there and all its resources are unlocked.
    /// </summary>
    public bool IsExchangeUnlocked(int exchangeId)
    {
        ResourceExchange ex = Exchange(exchangeId);
        if (ex == null) return false;
        for (int i = 0; i < ex.inputResources.Length; i++)
        {
            if (!ex.inputResources[i].type.IsUnlocked()) return false;
        }
        for (int i = 0; i < ex.outputResources.Length; i++)
        {
            if (!ex.outputResources[i].type.IsUnlocked()) return false;
        }
        return true;
    }

    /// <summary>
    /// Copies of the input resources of the exchange (so callers may change them); with
    /// applyTraits the building traits' input discounts are applied to their maxima.
    /// </summary>
    public Resource[] InputResources(int exchangeId, bool applyTraits, MapTerrain terrain = null)
    {
        ResourceExchange ex = Exchange(exchangeId);
        if (ex == null) return new Resource[0];
        Resource[] result = CopyAll(ex.inputResources);
        if (applyTraits)
        {
            List<ParameterizedTrait> all = AllTraits.r;
            for (int i = 0; i < result.Length; i++)
            {
                float value = result[i].max;
                for (int j = 0; j < all.Count; j++)
                {
                    value = all[j].GetInputResourcesValue(value, this, terrain);
                }
                result[i].max = Mathf.Max(0, Mathf.RoundToInt(value));
                result[i].SetToMaximum();
            }
        }
        return result;
    }

    /// <summary>
    /// Copies of the output resources of the exchange; with applyTraits each maximum is the one
    /// GetOutputResourcesValue gives without a terrain.
    /// </summary>
    public Resource[] OutputResources(int exchangeId, bool applyTraits)
    {
        ResourceExchange ex = Exchange(exchangeId);
        if (ex == null) return new Resource[0];
        Resource[] result = CopyAll(ex.outputResources);
        if (applyTraits)
        {
            for (int i = 0; i < result.Length; i++)
            {
                result[i].max = Mathf.RoundToInt(GetOutputResourcesValue(null, out bool _, exchangeId, i, true));
                result[i].SetToMaximum();
            }
        }
        return result;
    }

    public bool HasInputResources(int exchangeId)
    {
        ResourceExchange ex = Exchange(exchangeId);
        return ex != null && ex.inputResources.Length > 0;
    }

    public bool HasOutputResources(int exchangeId)
    {
        ResourceExchange ex = Exchange(exchangeId);
        return ex != null && ex.outputResources.Length > 0;
    }

    public bool HasAnyOutputResources()
    {
        List<ResourceExchange> list = AvailableResourceExchangesList.Item;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].outputResources.Length > 0) return true;
        }
        return false;
    }

    /// <summary>
    /// The output resources of every available exchange, one after the other.
    /// </summary>
    public List<Resource> GetOutputsFromAllExchanges()
    {
        List<Resource> result = new List<Resource>();
        List<ResourceExchange> list = AvailableResourceExchangesList.Item;
        for (int i = 0; i < list.Count; i++)
        {
            result.AddRange(CopyAll(list[i].outputResources));
        }
        return result;
    }

    public int MaxProductionStages(int exchangeId)
    {
        ResourceExchange ex = Exchange(exchangeId);
        return ex != null ? Mathf.Max(1, ex.nProductionStages) : 1;
    }

    /// <summary>
    /// Whether the inputs of the exchange can be paid: always when checkResourcesNow is false,
    /// otherwise when the village has them (creature inputs are checked by the building itself).
    /// </summary>
    public bool CanWePayInputs(int exchangeId, bool checkResourcesNow, Building buildingTarget = null)
    {
        ResourceExchange ex = Exchange(exchangeId);
        if (ex == null) return false;
        if (!checkResourcesNow) return true;
        for (int i = 0; i < ex.inputResources.Length; i++)
        {
            Resource res = ex.inputResources[i];
            if (res.IsCreature()) continue;
            if (!Game.I.resourcesHandler.CanPayFor(res.type, res.max)) return false;
        }
        return true;
    }

    /// <summary>
    /// The output maximum of resource resIndex of the exchange on terrain, after the definition's
    /// own traits. canProduce is false when the building cannot stand on the terrain or a trait
    /// required for any output fails. Without applyValues only canProduce is worked out and the
    /// base value is returned.
    /// </summary>
    public float GetOutputResourcesValue(MapTerrain terrain, out bool canProduce, int exchangeId, int resIndex,
                                         bool applyValues, bool verbose = false, bool ignorePavements = false)
    {
        canProduce = true;
        ResourceExchange ex = Exchange(exchangeId);
        if (ex == null || resIndex < 0 || resIndex >= ex.outputResources.Length)
        {
            canProduce = false;
            return 0;
        }

        Resource res = ex.outputResources[resIndex];
        float value = res.max;

        if (terrain != null)
        {
            bool standsThere = ignorePavements ? buildableTrait.CanBuildOn_IgnorePavements(terrain) : buildableTrait.CanBuildOn(terrain);
            if (!standsThere && !IsDwelling())
            {
                if (verbose) Debug.Log(name + " cannot stand on " + terrain.name);
                canProduce = false;
            }
        }

        float newValue = value;
        List<ParameterizedTrait> all = AllTraits.r;
        for (int i = 0; i < all.Count; i++)
        {
            ParameterizedTrait ptr = all[i];
            BuildingTrait bt = ptr.trait as BuildingTrait;
            if (bt == null || !bt.ChangesOutputValues) continue;
            // Terrain conditions cannot be judged without a terrain.
            if (terrain == null && (bt is AffinityTerrain_BuildingTrait || bt is AffinityBuilding_BuildingTrait)) continue;

            float before = newValue;
            newValue = ptr.GetOutputResourcesValue(res.type, newValue, this, terrain, out bool matched);
            if (!matched && bt.RequiredForAnyOutputAtAll_CheckBuildable)
            {
                if (verbose) Debug.Log(name + " output of " + res.type.name + " needs " + bt.name);
                canProduce = false;
            }
            if (DEBUG_OUT_RESOURCE_COMPOSITION && before != newValue)
            {
                Debug.Log(name + " out from " + before + " to " + newValue + " due to trait " + bt.name);
            }
        }

        return applyValues ? Mathf.Max(0, newValue) : value;
    }

    /// <summary>
    /// The total output of the first exchange on terrain; canProduce is false when any of its
    /// outputs cannot be produced there.
    /// </summary>
    public float GetOutputResourcesValue(MapTerrain terrain, out bool canProduce)
    {
        canProduce = HasOutputResources(0);
        float total = 0;
        ResourceExchange ex = Exchange(0);
        if (ex == null) return 0;
        for (int i = 0; i < ex.outputResources.Length; i++)
        {
            total += GetOutputResourcesValue(terrain, out bool can, 0, i, true);
            canProduce &= can;
        }
        return total;
    }

    private static Resource[] CopyAll(Resource[] resources)
    {
        if (resources == null) return new Resource[0];
        Resource[] result = new Resource[resources.Length];
        for (int i = 0; i < resources.Length; i++)
        {
            result[i] = Resource.Copy(resources[i]);
        }
        return result;
    }

    #endregion
}
