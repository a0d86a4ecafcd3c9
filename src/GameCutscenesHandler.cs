using System.Collections;
using UnityEngine;

/// <summary>
/// The game's cutscenes around events: the first vision of the oracle, the prophecy of an
/// incoming event, the first doom event; and the event that opens the game (the bootstrap).
/// </summary>
public class GameCutscenesHandler : MonoBehaviour
{
    /// <summary>
    /// When set, the first event comes some days after the prophecy instead of with it.
    /// </summary>
    public static bool SEPARATE_FIRST_EVENT_FROM_PROPHECY = true;

    public EventDefinition bootstrapEventDef;
    public string bootstrapEventName = "Nature_Wildfire";
    public float cutsceneTime = 1f;

    private bool sawVisionCutscene;
    private bool sawApocalypseCutscene;
    private bool sawFirstDoomCutscene;

    public bool SawApocalypseCutscene => sawApocalypseCutscene;

    /// <summary>
    /// The only event that comes in the tutorial until its protection section: the one given, or the
    /// event of that name.
    /// </summary>
    public EventDefinition BootstrapEventDef
    {
        get
        {
            if (bootstrapEventDef == null)
                bootstrapEventDef = DataLoader.Find<EventDefinition>(bootstrapEventName);
            return bootstrapEventDef;
        }
    }

    /// <summary>
    /// The oracle's first vision: the apocalypse to come.
    /// </summary>
    public IEnumerator CutsceneVisionCO()
    {
        if (sawVisionCutscene) yield break;
        sawVisionCutscene = true;
        sawApocalypseCutscene = true;
        yield return WaitCO();
    }

    public IEnumerator ProphecyVisionIncomingCO(EventPrediction prediction)
    {
        if (prediction == null) yield break;
        if (prediction.apocaliptic) sawApocalypseCutscene = true;
        yield return WaitCO();
    }

    public IEnumerator CutsceneFirstDoomEventCO()
    {
        if (sawFirstDoomCutscene) yield break;
        sawFirstDoomCutscene = true;
        yield return WaitCO();
    }

    private IEnumerator WaitCO()
    {
        if (!TConfig.I.SuperFastPassTurn_RemoveWaits)
            yield return new WaitForSeconds(cutsceneTime);
    }
}
