/// <summary>
/// Elder trait: the lowest resource cap of the village.
/// </summary>
public class ResourceCapElderTrait : TraitDefinition
{
    public int cap = 10;

    public override int Value => cap;

    public override TraitType TraitType => TraitType.Elder_Trait;

    public override string EffectName => "elder_resourcecap";
}
