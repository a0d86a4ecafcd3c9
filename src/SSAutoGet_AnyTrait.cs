/*
 * A parameterizable trait that gives its owner pip a chance to gain the creature special state
 * named by its target parameters. The coroutine exits at once if the pip already has the state or
 * the condition fails. Otherwise the chance is 5% per level.
 */
using System.Collections;
using System.Collections.Generic;
using Cat.Localization;
using UnityEngine;


internal class SSAutoGet_AnyTrait : ParameterizableTraitDefinition
{
    public override string EffectName => "SSAutoGet";


    public override bool ShouldExecuteActions => true;
    public override IEnumerator ExecuteActions(Pipo ownerPip,
                                               ParameterizedTrait ptr)
    {
        CreatureSpecialStateDefinition cssd = TargetDefRef(ptr.parameters).GED
                                          as CreatureSpecialStateDefinition;

        if(ownerPip.HasSpecialState(cssd))
        {
            yield break;
        }

        if(!FulfillsCondition(ptr, ownerPip))
        {
            yield break;
        }

        // Level 4 gives 4*5/100 = 0.2. The integer multiply runs before the float division, and
        // levels above 20 push the chance past 1.
        float p = Level(ptr.parameters) * 5 / 100.0f;

        if(CRandom.I.RollControlled(p))
        {
            ownerPip.AddSpecialState(cssd, -1, false, true, false);
        }
    }
}
