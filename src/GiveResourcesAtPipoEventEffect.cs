/// <summary>
/// Gives resources (or gems) to the village for each target hit; the data adds it for the
/// "gem" and "res" bonuses of an event.
/// </summary>
public class GiveResourcesAtPipoEventEffect : ResourceAtPipoEffect
{
    public override EffectType EffectType => EffectType.ResourceAdd;
}
