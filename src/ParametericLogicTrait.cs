/// <summary>
/// A global trait whose rule is chosen by LogicID; GTH sums its value for that rule.
/// </summary>
public class ParametericLogicTrait : TraitDefinition
{
    public ParametericLogicID LogicID;
    public int value;

    public override int Value => value;

    public override string EffectName => "logic_" + LogicID.ToString().ToLower();
}
