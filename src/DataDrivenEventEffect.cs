using System.Collections;

/// <summary>
/// The effects an event gets from its data only (tags and connections, which its animations
/// hand out): every event logic carries one, and the logic runs it at its appearance.
/// It counts the value of those actions for the balance report.
/// </summary>
public class DataDrivenEventEffect : VoidEventEffect
{
    public override EffectType EffectType => EffectType.NONE;

    protected override IEnumerator PerformVoid()
    {
        EventLogic el = GetComponent<EventLogic>();
        if (el != null && el.eventDefinition != null)
        {
            if (el.eventDefinition.TagAssignments.HasElements())
                TotActionValue += el.eventDefinition.TagAssignments.Length * BalanceHelper.TagAV;
            if (el.eventDefinition.ConnectionAssignments.HasElements())
                TotActionValue += el.eventDefinition.ConnectionAssignments.Length * BalanceHelper.TagAV;
        }
        yield return null;
    }
}
