using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the pass of a turn, from the player's "next day" to the next day's play time.
///
/// The phases, in order:
/// END_TURN  - the player's day ends (onStartPhaseEndTurn).
/// NIGHT     - the predictions move on and an event coming tonight arrives (EventController) and
///             shows its panel until the player closes it; the apocalypse may come.
/// NEW_DAY   - the day count moves on, today's resource counters reset (onStartNewDay), buildings
///             prepare their production.
/// MORNING   - the workers work: every building advances its action and production at once,
///             each with its own cosmetic delay (onStartPhaseMorning).
/// GATHERING - the products are gathered (onStartPhaseGathering), continuous events animate,
///             the apocalypse may end.
/// PLAY      - back to the player; active buildings spend their inputs and keep their workers (what
///             the morning's work left: a planned building's builders, a producer's workers), the
///             buildings foreshadow the next turn and the elder shows the
///             visions of the predictions that came into vision range.
/// </summary>
public class PassTurnController : MonoBehaviour
{
    public enum TurnPhase
    {
        PLAY,
        END_TURN,
        NIGHT,
        NEW_DAY,
        MORNING,
        GATHERING
    }

    [Header("Timing")]
    [Tooltip("Workers start their work at a random time up to this (seconds)")]
    public float workTimeMax = 1.5f;
    public float fastWorkTimeMax = 0.5f;
    [Tooltip("Wait after a production stage before its feedback is hidden")]
    public float postWorkHideProductionDelay = 0.5f;

    public TurnPhase Phase { get; private set; } = TurnPhase.PLAY;

    public bool IsPassing
    {
        get { return Phase != TurnPhase.PLAY; }
    }

    /// <summary>
    /// Animations of the pass are skipped (fast pass turn options and switches).
    /// </summary>
    public bool IsSkipping
    {
        get { return IsPassing && (OConfig.Instance.superPassTurn || TConfig.I.UltraFastPassTurn); }
    }

    public float WorkTimeMax
    {
        get
        {
            if (TConfig.I.FastPassTurn_PassTurnSpeed) return 0f;
            return OConfig.Instance.fasterPassTurn || OConfig.Instance.superPassTurn ? fastWorkTimeMax : workTimeMax;
        }
    }

    public float PostWorkHideProductionDelay
    {
        get { return IsSkipping ? 0f : postWorkHideProductionDelay; }
    }

    public IEnumerator PassTurnCO()
    {
        Game game = Game.I;

        // END_TURN
        Phase = TurnPhase.END_TURN;
        game.onStartPhaseEndTurn?.Invoke();
        yield return null;

        // NIGHT
        Phase = TurnPhase.NIGHT;
        game.eventController.CheckForNewEvents();
        yield return game.eventController.HandleApocalypseIncomingCO();
        if (game.eventController.HasPreparedEvent())
        {
            yield return game.eventController.StartEventExecutionCO();
            yield return game.eventController.AnimateArrivedEventUICO();
        }
        yield return WaitWhilePaused();

        // NEW_DAY
        Phase = TurnPhase.NEW_DAY;
        Game.CurrentDay++;
        Game.CurrentTurn++;
        // The food reserved for the night goes back to the stock: the creatures eat from it.
        game.buildingsHandler.CleanReservedFood();
        game.resourcesHandler.ResetResourcesDaily(false);
        game.onStartNewDay?.Invoke();
        foreach (var b in Buildings())
        {
            b.StartPhasePreDay();
        }
        yield return null;

        // MORNING
        Phase = TurnPhase.MORNING;
        game.onStartPhaseMorning?.Invoke();
        List<Coroutine> works = new List<Coroutine>();
        foreach (var b in Buildings())
        {
            works.Add(b.StartCoroutine(b.StartPhaseMorning()));
        }
        foreach (var work in works)
        {
            yield return work;
        }
        // The workers of a building in a state that passes on to them get it.
        foreach (var b in Buildings())
        {
            if (b.IsMarkedForCSSAddition)
            {
                yield return b.AnimateMarkedCSSAdditionCO();
            }
        }
        yield return WaitWhilePaused();

        // GATHERING
        Phase = TurnPhase.GATHERING;
        game.onStartPhaseGathering?.Invoke();
        // What the day's work left over the village's cap floats away.
        if (game.resourcesHandler.WillGoOverCap().Count > 0)
        {
            yield return game.resourcesHandler.DissipateOverCapCO();
        }
        yield return game.eventController.AnimateContinuousEventsCO();
        yield return game.eventController.HandleApocalypseEndingCO();
        yield return WaitWhilePaused();

        // PLAY
        foreach (var b in Buildings())
        {
            b.StartPhaseAutomaticSpending();
        }
        foreach (var b in Buildings())
        {
            b.HandleNewDay();
        }
        game.buildingsHandler.ReserveFood();
        yield return game.eventController.ShowPendingVisionsCO();
        Phase = TurnPhase.PLAY;
    }

    /// <summary>
    /// A copy: buildings may be built or removed while the phase runs.
    /// </summary>
    private List<Building> Buildings()
    {
        return new List<Building>(Game.I.buildingsHandler.currentBuildings);
    }

    private IEnumerator WaitWhilePaused()
    {
        while (Game.I.IsPaused)
        {
            yield return null;
        }
    }
}
