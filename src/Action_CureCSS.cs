using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Curing a creature special state in a building that has a curing trait for it: the parameter is
/// the state's ID; the patients are free pips that have the state.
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
    /// The first patient is taken as the target of the cure.
    /// </summary>
    public override bool TryPerform(bool pop = false)
    {
        CreatureSpecialStateDefinition css = CSSDef;
        if (css == null || !CouldPerform(pop)) return false;
        List<Pipo> patients = building.GetPatientsForCuring(css);
        if (patients.Count == 0) return false;
        Pipo patient = patients[0];
        patient.SetOccupied(Action);
        building.targetCreatures.Add(patient);
        if (VERBOSE) UnityEngine.Debug.Log($"[CureCSS] {building.name} cures {patient.name} of {css.name}");
        return base.TryPerform(pop);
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
