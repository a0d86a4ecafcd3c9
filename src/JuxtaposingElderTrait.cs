/// <summary>
/// Elder trait: for the whole game FromType is juxtaposed with ToType (see ResourcesHandler).
/// </summary>
public class JuxtaposingElderTrait : TraitDefinition
{
    public ResourceType FromType;
    public ResourceType ToType;

    public override TraitType TraitType => TraitType.Elder_Trait;

    public override string EffectName => "elder_juxtaposing";

    public override string[] GetCustomLocParameters(int[] pars)
    {
        return new string[] { FromType.GetPrettyName(false), ToType.GetPrettyName(false) };
    }
}
