/*
 * A creature trait that attaches a label definition. It is typed as a creature label, assigned to
 * creature definitions, and takes its target name and pretty name from LabelDef.
 */
using UnityEngine;
using Cat.Localization;


public class LabelTraitDefinition : ParameterizableTraitDefinition 
{
    public LabelDefinition LabelDef;

    public override TraitType TraitType => TraitType.Creature_Label;
    public override GameDefinitionType AssignedToType
        => GameDefinitionType.CreatureDefinition;
    public override string EffectName { get { return "label"; } }

    protected override string TargetName(int[] pars)
        => LabelDef.GetPrettyName(false);

    public override string CreatePrettyName()
        => LabelDef.CreatePrettyName();
}
