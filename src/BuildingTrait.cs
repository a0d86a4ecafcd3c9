using UnityEngine;

/// <summary>
/// Base of the traits of buildings. The building asks its traits (through ParameterizedTrait)
/// how they change its output and input values, which events they attract or repel, which special
/// states they block or cure; the members below answer "no change" unless a subclass overrides
/// them.
/// </summary>
public class BuildingTrait : ParameterizableTraitDefinition
{
    [Header("Building trait")]
    [Tooltip("Reverses the condition of the trait.")]
    public bool inverted;
    [Tooltip("Neighbour cells the trait looks at (and affects).")]
    public SelectionGridTypeEnum conditionGridType;
    public bool showCross;
    [Tooltip("Scale gem the building produces while it has this trait.")]
    public Resource scaleGem;
    [Tooltip("Walking distance, in cells, of traits that reach beyond the neighbours (hunting).")]
    public int Range = 3;

    public override TraitType TraitType => TraitType.Building_Trait;

    #region Output and input values

    /// <summary>
    /// The output value of resType after this trait; matched tells whether the trait's condition
    /// holds. The default leaves the value as it is.
    /// </summary>
    public virtual float GetOutputResourcesValue(ResourceType resType, float value, BuildingDefinition buildingDefinition,
                                                 MapTerrain buildTerrain, out bool matched, int parameter, int[] parameters)
    {
        matched = true;
        return value;
    }

    /// <summary>
    /// Same with the trait's own value as parameter and no parameters.
    /// </summary>
    public float GetOutputResourcesValue(ResourceType resType, float value, BuildingDefinition buildingDefinition,
                                         MapTerrain buildTerrain, out bool matched)
    {
        return GetOutputResourcesValue(resType, value, buildingDefinition, buildTerrain, out matched, Value, new int[0]);
    }

    public virtual float GetInputResourcesValue(float value, BuildingDefinition buildingDefinition, MapTerrain terrain)
    {
        return value;
    }

    /// <summary>
    /// When true, a building whose condition fails cannot be built to produce at all.
    /// </summary>
    public virtual bool RequiredForAnyOutputAtAll_CheckBuildable => false;

    /// <summary>
    /// When true, an output whose condition fails is not produced at all.
    /// </summary>
    public virtual bool RequiredForAnyOutputAtAll_CheckOutputs => false;

    public virtual bool ChangesOutputValues => false;

    public virtual int ChangesOutputValuesWithX => 0;

    public virtual bool Multiplies => false;

    public virtual bool UseSpecialPercentValue => false;

    public virtual float ValuePerUnit => 1f;

    public virtual int SecondaryValue => 0;

    public virtual bool SecondaryIsRequirement => false;

    public virtual int MaxOutputBonusForFeedback => 0;

    public virtual int MinOutputBonusForFeedback => 0;

    public virtual int MaxOutputBonusForBalance => 0;

    public virtual bool IsLeveled => false;

    public virtual int NRequiredForMatching => 1;

    public virtual Resource ScaleGem => scaleGem != null && scaleGem.type != null ? scaleGem : null;

    #endregion

    #region Conditions on the map

    protected virtual bool MatchesCondition(MapTerrain terrain) => true;

    protected virtual bool MatchesOuterCondition(MapOuterTerrain terrain) => false;

    public virtual bool AffectsTerrainSelection => false;

    public virtual bool ShowWrongTiles => false;

    public virtual bool ShowCrossOnTarget => showCross;

    public virtual bool VisualizedOnTerrain => true;

    public virtual bool VisualizedWhenNeutral => false;

    public virtual bool VisualizeOnlyWithGridColor => false;

    #endregion

    #region Special states, actions and modifiers

    public virtual bool CanCure(CreatureSpecialStateDefinition cssDef, int[] pars) => false;

    public virtual bool BlocksSpecialState(BuildingSpecialStateDefinition bssDef, int[] pars) => false;

    public virtual bool IsSusceptibleToSS(BuildingSpecialStateDefinition bssDef, int[] pars) => false;

    public virtual bool HasAsCustomAction(WorkAction action, int[] pars) => false;

    /// <summary>
    /// Writes the trait's modifiers into the building on the terrain.
    /// </summary>
    public virtual void ApplyModifiers(MapTerrain terrain, int value, int[] pars)
    {
    }

    /// <summary>
    /// Called when the building starts being present on the map.
    /// </summary>
    public virtual void Activate(int[] pars)
    {
    }

    public virtual void Deactivate(int[] pars)
    {
    }

    public virtual void SpecificPerTurnLogic(int[] pars)
    {
    }

    #endregion
}
