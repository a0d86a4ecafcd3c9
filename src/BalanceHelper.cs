using UnityEngine;

/// <summary>
/// Balance report of arrived events: what each event did to the village (its action value).
/// </summary>
public class BalanceHelper : MonoSingleton<BalanceHelper>
{
    /// <summary>
    /// The action value of a tag given by an event.
    /// </summary>
    public static int TagAV = 1;

    public bool verbose;

    public void PrintArrivedEventBalance(EventLogic el, EventPrediction prediction)
    {
        if (!verbose || el == null || el.eventDefinition == null) return;

        Debug.Log($"[BALANCE] {el.eventDefinition.name} nature {el.eventDefinition.Nature}"
                  + $" strength {(prediction != null ? prediction.saveData.ArrivalStrength : 0)}"
                  + $" action value {el.AddedActionValue + EventEffect.TotActionValue}");
    }
}
