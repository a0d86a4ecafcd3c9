using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Curing a creature special state in a building that has a curing trait for it: the parameter is
/// the state's ID (none: the first state the building can cure); the patients are free pips that have the state.
/// </summary>
public class Action_CureCSS : ActionLogic
{
    public static bool VERBOSE = false;

    public Action_CureCSS(ActionDefinition definition) : base(definition)
    {
    }

    private CreatureSpecialStateDefinition CSSDef
    {
        get
        {
            CreatureSpecialStateDefinition css = building != null ? building.ActionChoice.ged as CreatureSpecialStateDefinition : null;
            if (css == null && Param != 0) css = DefinitionsHelper.GetAllDefinitions<CreatureSpecialStateDefinition>().FirstOrDefault(x => x.ID == Param);
            // Without a parameter (the village-wide cure), the first state the building can cure a patient of.
            if (css == null && building != null) css = DefinitionsHelper.GetAllDefinitions<CreatureSpecialStateDefinition>().FirstOrDefault(x => building.HasSomeFreePipNeedingCure(x));
            return css;
        }
    }

    public override GameElementDefinition GED => CSSDef;

    public override bool SupportsAction(bool pop)
    {
        if (building == null || !building.IsBuilt) return false;
        CreatureSpecialStateDefinition css = CSSDef;
        return css != null && building.HasSomeFreePipNeedingCure(css);
    }

    /// <summary>
    /// The first patient is taken as the target of the cure, once the action is taken up (an
    /// occupied patient no longer counts as one).
    /// </summary>
    public override bool TryPerform(bool pop = false)
    {
        CreatureSpecialStateDefinition css = CSSDef;
        if (css == null || !CouldPerform(pop)) return false;
        Pipo patient = building.GetPatientsForCuring(css)[0];
        Param = css.ID;
        Building b = building;
        if (!base.TryPerform(pop)) return false;
        patient.SetOccupied(Action);
        b.targetCreatures.Add(patient);
        if (VERBOSE) UnityEngine.Debug.Log($"[CureCSS] {b.name} cures {patient.name} of {css.name}");
        return true;
    }

    protected override void ApplyEffect(Building b)
    {
        CreatureSpecialStateDefinition css = CSSDef;
        for (int i = 0; i < b.targetCreatures.Count; i++)
        {
            Creature c = b.targetCreatures[i];
            if (css != null) c.RemoveSpecialState(css);
            c.SetFree();
        }
    }
}
