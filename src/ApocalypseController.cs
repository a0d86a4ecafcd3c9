using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The apocalypse, the last season of a game: it arrives on the day the calendar says (or
/// earlier, when the village called doomsday), rolls the apocalyptic events, animates its coming
/// and its end, and finishes once its season is over. It sits on the EventController's object.
/// </summary>
public class ApocalypseController : MonoBehaviour
{
    /// <summary>
    /// The building whose presence calls doomsday early.
    /// </summary>
    public const int DOOMSDAY_BUILDING_ID = 498;

    [Header("Rolls")]
    public int nMiniApocalypses = 2;
    public float animationTime = 1.5f;

    private bool arrived;
    private bool finished;
    private int dayOfArrival;
    private EventController eventController;

    /// <summary>
    /// Whether it arrived, in this session or in the game that was loaded.
    /// </summary>
    public bool Arrived
    {
        get { return arrived || (SavedData != null && SavedData.apocalypseArrived); }
        set { arrived = value; }
    }

    public bool Finished
    {
        get { return finished; }
        set { finished = value; }
    }

    public int DayOfArrival
    {
        get
        {
            if (!arrived && SavedData != null && SavedData.apocalypseArrived)
                return SavedData.apocalypseDayStart;
            return dayOfArrival;
        }
        set { dayOfArrival = value; }
    }

    private EventControllerSaveData SavedData
    {
        get
        {
            if (eventController == null) eventController = GetComponent<EventController>();
            return eventController != null ? eventController.saveData : null;
        }
    }

    public void Initialise()
    {
        eventController = GetComponent<EventController>();
        Clear();
    }

    /// <summary>
    /// A story starts without the apocalypse of the one before, saved flag included.
    /// </summary>
    public void Clear()
    {
        arrived = false;
        finished = false;
        dayOfArrival = 0;
        SavedData.apocalypseArrived = false;
    }

    #region Arrival and end

    /// <summary>
    /// Doomsday: the building that calls the apocalypse stands in the village before its day.
    /// </summary>
    public bool DoomsdayIsCalled()
    {
        if (Game.CurrentDay >= GConfig.I.TurnApocalypseForcefullyStarts)
            return false;

        List<Building> buildings = Game.I.buildingsHandler.currentBuildings;
        for (int i = 0; i < buildings.Count; i++)
        {
            if (buildings[i] != null && buildings[i].definition != null && buildings[i].definition.ID == DOOMSDAY_BUILDING_ID
                && buildings[i].state == BuildingState.Built)
                return true;
        }
        return false;
    }

    public bool ApocalypseShouldStart()
    {
        if (Arrived) return false;
        return Game.CurrentDay >= GConfig.I.TurnApocalypseForcefullyStarts || DoomsdayIsCalled();
    }

    /// <summary>
    /// It ends when its season has gone by since it arrived.
    /// </summary>
    public bool ShouldFinishNow()
    {
        if (!Arrived || Finished) return false;
        int duration = Mathf.Max(1, Game.I.yearController.ApocalypseDuration);
        return Game.CurrentDay >= DayOfArrival + duration;
    }

    #endregion

    #region Predictions

    /// <summary>
    /// The apocalyptic events, one per reason (a gameplay scale each), spread over the apocalypse;
    /// their arrival counts from the day it starts.
    /// </summary>
    public IEnumerable<EventPrediction> RollEventPredictions()
    {
        List<EventPrediction> predictions = new List<EventPrediction>();
        List<ScaleDefinition> scales = Game.I.scalesHandler.GameplayScales;
        if (scales.Count == 0)
            return predictions;

        int n = Mathf.Max(1, GConfig.I.nApocalypseReasons);
        int duration = Mathf.Max(1, Game.I.yearController.ApocalypseDuration);
        List<ScaleDefinition> available = new List<ScaleDefinition>(scales);
        for (int i = 0; i < n && available.Count > 0; i++)
        {
            ScaleDefinition scale = RandomUtilities.ChooseOne(available);
            available.Remove(scale);
            int offset = Mathf.Min(duration - 1, (i + 1) * duration / (n + 1));
            predictions.Add(new EventPrediction(offset, scale.eventClass, EventNature.Apocalyptic, PredictionType.Apocalyptic));
        }
        return predictions;
    }

    /// <summary>
    /// Smaller apocalyptic events during the apocalypse, counted from today.
    /// </summary>
    public IEnumerable<EventPrediction> RollMiniApocalypses()
    {
        List<EventPrediction> predictions = new List<EventPrediction>();
        List<ScaleDefinition> scales = Game.I.scalesHandler.GameplayScales;
        if (scales.Count == 0)
            return predictions;

        int duration = Mathf.Max(1, Game.I.yearController.ApocalypseDuration);
        for (int i = 0; i < nMiniApocalypses; i++)
        {
            ScaleDefinition scale = RandomUtilities.ChooseOne(scales);
            int turns = Mathf.Clamp((i + 1) * duration / (nMiniApocalypses + 1), 1, duration);
            predictions.Add(new EventPrediction(turns, scale.eventClass, EventNature.Apocalyptic, PredictionType.ApocalypticMini));
        }
        return predictions;
    }

    #endregion

    #region Animations

    /// <summary>
    /// The apocalypse's season event comes: its panel shows, as an arrived event's, until the
    /// player closes it, and the world takes its look.
    /// </summary>
    public IEnumerator AnimateIncomingCO()
    {
        EventDefinition season = Game.I.yearController.SeasonEvent("apocalypse");
        eventController.ForceSeasonEventWithPrediction(season, Game.CurrentDay);
        ArrivedEventUI panel = Game.I.arrivedEventUI;
        panel.GetComponentInChildren<UIArrivedEventDetails>(true).SetEventPrediction(eventController.activePredictionsList[eventController.activePredictionsList.Count - 1]);
        panel.SetEvent(season, eventController.currentSeasonEventLogic);
        panel.SetActive(true);
        yield return panel.AnimateRoutineStrong();
        while (panel.IsShown())
            yield return null;
        if (!TConfig.I.SuperFastPassTurn_RemoveWaits)
            yield return new WaitForSeconds(animationTime);
    }

    /// <summary>
    /// The world gets back the look of the season of today.
    /// </summary>
    public IEnumerator AnimateEndingCO()
    {
        Game.I.yearController.ForceSeasonGraphics(YearController.SeasonFromAbsDay(Game.CurrentDay), false);
        if (!TConfig.I.SuperFastPassTurn_RemoveWaits)
            yield return new WaitForSeconds(animationTime);
    }

    #endregion
}
