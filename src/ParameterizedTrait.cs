using System;
using Cat.Localization;
using UnityEngine;

/// <summary>
/// A trait with its parameters, as a definition or an element holds it. Parameters of a
/// parameterizable trait: [0] level, [1..2] target ref (type, id), [3..4] condition ref, [5] label
/// id. The effect questions are passed on to the trait with these parameters.
/// </summary>
[Serializable]
public class ParameterizedTrait : IGEDFeedback
{
    public TraitDefinition trait;
    public int[] parameters = new int[0];

    public ParameterizedTrait()
    {
    }

    public ParameterizedTrait(TraitDefinition trait)
    {
        this.trait = trait;
        parameters = new int[0];
    }

    public ParameterizedTrait(TraitDefinition trait, int[] parameters)
    {
        this.trait = trait;
        this.parameters = parameters ?? new int[0];
    }

    /// <summary>
    /// Builds the parameters from definitions: the reference kinds come from the trait's
    /// TargetDefType and ConditionDefType when it has them, else from the definitions themselves.
    /// </summary>
    public ParameterizedTrait(TraitDefinition trait, int level, GameElementDefinition gedTarget,
                              GameElementDefinition gedCondition, LabelDefinition labelDef = null)
    {
        this.trait = trait;
        ParameterizableTraitDefinition ptd = trait as ParameterizableTraitDefinition;

        int targetType = 0;
        int targetId = 0;
        if (gedTarget != null)
        {
            targetType = (int)(ptd != null && ptd.TargetDefType != GameDefinitionType.NONE ? ptd.TargetDefType : gedTarget.DefType);
            targetId = gedTarget.ID;
        }

        int condType = 0;
        int condId = 0;
        if (gedCondition != null)
        {
            condType = (int)(ptd != null && ptd.ConditionDefType != GameDefinitionType.NONE ? ptd.ConditionDefType : gedCondition.DefType);
            condId = gedCondition.ID;
        }

        parameters = new int[] { level, targetType, targetId, condType, condId, labelDef != null ? labelDef.ID : 0 };
    }

    /// <summary>
    /// The level parameter, 1 when there is none.
    /// </summary>
    public int Level => parameters != null && parameters.Length > 0 ? parameters[0] : 1;

    /// <summary>
    /// The value of the trait at this level; without parameters, the trait's own value.
    /// </summary>
    public int ValueDyn => parameters != null && parameters.Length > 0 ? trait.ParametericValueDyn(parameters[0]) : trait.Value;

    public GameElementDefinition GDef => trait;

    private BuildingTrait BTrait => trait as BuildingTrait;
    private CreatureTrait CTrait => trait as CreatureTrait;

    #region Texts

    /// <summary>
    /// The effect text of the trait ("tr_effect_" + EffectName with the value, the target name and
    /// the trait's custom parameters), or the trait's name when it has no effect text.
    /// </summary>
    public string GetPrettyName(bool forceNoColor = false)
    {
        string effect = trait.EffectName;
        if (string.IsNullOrEmpty(effect))
        {
            return trait.GetPrettyName(forceNoColor);
        }

        string[] custom = trait.GetCustomLocParameters(parameters);
        string[] pars = new string[2 + custom.Length];
        pars[0] = ValueDyn.ToString();
        pars[1] = trait.GetTargetName(parameters);
        Array.Copy(custom, 0, pars, 2, custom.Length);
        return LocalizationEngine.GetText("tr_effect_" + effect, pars);
    }

    public string GetDescription() => trait.GetDescription();

    public Sprite SpecificIcon => trait.SpecificIcon;

    public bool IsUnlocked() => trait.IsUnlocked();

    #endregion

    #region Events

    public bool AttractsEvent(EventDefinition ev) => trait.AttractsEvent(ev, parameters);

    public bool RepelsEvent(EventDefinition ev) => trait.RepelsEvent(ev, parameters);

    public bool ImmuneToEvent(EventDefinition ev) => trait.ImmuneToEvent(ev, parameters);

    #endregion

    #region Buildings

    public float GetOutputResourcesValue(ResourceType resType, float value, BuildingDefinition buildingDefinition,
                                         MapTerrain terrain, out bool matched)
    {
        if (BTrait == null)
        {
            matched = true;
            return value;
        }
        return BTrait.GetOutputResourcesValue(resType, value, buildingDefinition, terrain, out matched, ValueDyn, parameters);
    }

    public float GetInputResourcesValue(float value, BuildingDefinition buildingDefinition, MapTerrain terrain)
    {
        return BTrait != null ? BTrait.GetInputResourcesValue(value, buildingDefinition, terrain) : value;
    }

    public bool RequiredForAnyOutputAtAll_CheckOutputs => BTrait != null && BTrait.RequiredForAnyOutputAtAll_CheckOutputs;

    public bool CanCure(CreatureSpecialStateDefinition cssDef) => BTrait != null && BTrait.CanCure(cssDef, parameters);

    public bool BlocksSpecialState(BuildingSpecialStateDefinition bssDef) => BTrait != null && BTrait.BlocksSpecialState(bssDef, parameters);

    public bool IsSusceptibleToSS(BuildingSpecialStateDefinition bssDef) => BTrait != null && BTrait.IsSusceptibleToSS(bssDef, parameters);

    public bool HasAsCustomAction(WorkAction action) => BTrait != null && BTrait.HasAsCustomAction(action, parameters);

    public void ApplyModifiers(MapTerrain terrain)
    {
        if (BTrait != null) BTrait.ApplyModifiers(terrain, ValueDyn, parameters);
    }

    public void Activate()
    {
        if (BTrait != null) BTrait.Activate(parameters);
    }

    public void Deactivate()
    {
        if (BTrait != null) BTrait.Deactivate(parameters);
    }

    public void SpecificPerTurnLogic()
    {
        if (BTrait != null) BTrait.SpecificPerTurnLogic(parameters);
    }

    #endregion

    #region Creatures

    public void UpdateEating(System.Collections.Generic.List<ResourceType> yesFood, System.Collections.Generic.List<ResourceType> noFood)
    {
        if (CTrait != null) CTrait.UpdateEating(yesFood, noFood, parameters);
    }

    public int SSModifier(CreatureSpecialStateDefinition ssDef) => CTrait != null ? CTrait.SSModifier(ssDef, ValueDyn) : 0;

    public bool CannotBeCuredFromSS(CreatureSpecialStateDefinition ssDef) => CTrait != null && CTrait.CannotBeCuredFromSS(ssDef, parameters);

    public bool BonusCanWorkIn(Building b) => CTrait != null && CTrait.BonusCanWorkIn(b);

    public bool BonusCannotWorkIn(Building b) => CTrait != null && CTrait.BonusCannotWorkIn(b);

    #endregion

    #region Terrains

    /// <summary>
    /// Lets a terrain trait change the delta of a resource produced on its terrain.
    /// </summary>
    public void FilterResourceDelta(ResourceType resType, ref float value)
    {
        TerrainTrait tt = trait as TerrainTrait;
        if (tt != null) tt.FilterResourceDelta(resType, ref value);
    }

    public void FilterResourceMaxParametricBonus(BuildingDefinition bDef, ResourceType resType, ref float value)
    {
        TerrainTrait tt = trait as TerrainTrait;
        if (tt != null) tt.FilterResourceMaxParametricBonus(bDef, resType, ref value);
    }

    #endregion

    public override string ToString()
    {
        return trait != null ? trait.name + "(" + string.Join(",", parameters ?? new int[0]) + ")" : "null trait";
    }
}
