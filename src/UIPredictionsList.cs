using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The list of predictions on screen: one item per coming prediction (with its turns left), the
/// active continuous events (minor, weather, season) and the ones that just passed.
/// </summary>
public class UIPredictionsList : HidingMenuHandler
{
    /// <summary>
    /// One prediction of the list: its text says the class (or the event, once revealed) and the
    /// turns left; made from the list's item prefab, whose parts show a foretold event.
    /// </summary>
    public class Item : GameUIElement, IUIPrediction
    {
        public EventPrediction prediction;
        public bool revealed;
        public bool passed;
        public EventThreatMagnitudoUI magnitudoUI;
        public EventSelectorUI selectorUI;
        public EventThreatValuesUI threatValuesUI;

        public EventPrediction EventPrediction => prediction;

        public void ForceHasRevealed()
        {
            revealed = true;
            Refresh();
        }

        public void Refresh()
        {
            if (prediction == null) return;
            string what = revealed && prediction.Event != null ? prediction.Event.GetPrettyName(true) : prediction.GetAvailablePrettyName();
            name = "Prediction_" + what + "_" + prediction.turnsBeforeArrival;
            gameObject.GetOrAddComponent<TextUI>().Text = passed ? what : what + ": " + prediction.turnsBeforeArrival;

            // A foretold event shows its threat, its targets and the threat of its scales.
            bool foretold = prediction.PredictedAlsoTheEvent();
            magnitudoUI.gameObject.SetActiveFast(foretold);
            selectorUI.gameObject.SetActiveFast(foretold);
            threatValuesUI.gameObject.SetActiveFast(foretold);
            if (!foretold) return;
            magnitudoUI.SetPrediction(prediction);
            selectorUI.SetSelectors(prediction.Event);
            threatValuesUI.SetDefinition(prediction.Event);
        }
    }

    public float insertionTime = 0.3f;
    public GameObject itemPrefab;

    private readonly List<IUIPrediction> uiPredictions = new List<IUIPrediction>();
    private Item activeMinor;
    private Item activeWeather;
    private Item activeSeason;

    public List<IUIPrediction> UIPredictions => uiPredictions;

    public bool HasPrediction(EventPrediction prediction)
    {
        return Find(prediction) != null;
    }

    private IUIPrediction Find(EventPrediction prediction)
    {
        for (int i = 0; i < uiPredictions.Count; i++)
        {
            if (uiPredictions[i].EventPrediction == prediction)
                return uiPredictions[i];
        }
        return null;
    }

    private Item CreateItem(EventPrediction prediction)
    {
        GameObject go = itemPrefab.Clone(transform);
        go.SetActive(true);
        Item item = go.AddComponent<Item>();
        item.magnitudoUI = go.GetComponentInChildren<EventThreatMagnitudoUI>(true);
        item.selectorUI = go.GetComponentInChildren<EventSelectorUI>(true);
        item.threatValuesUI = go.GetComponentInChildren<EventThreatValuesUI>(true);
        item.prediction = prediction;
        // Listed once, it stays listed: the mark is saved with the prediction.
        prediction.saveData.shown = true;
        item.Refresh();
        return item;
    }

    /// <summary>
    /// Adds a coming prediction, once; null when it is already listed.
    /// </summary>
    public IUIPrediction InsertNewEventPrediction(EventPrediction prediction)
    {
        if (prediction == null || HasPrediction(prediction))
            return null;

        Item item = CreateItem(prediction);
        uiPredictions.Add(item);
        return item;
    }

    /// <summary>
    /// Adds a prediction even if it is listed already (the forced events).
    /// </summary>
    public IUIPrediction ForceInsertNewEventPrediction(EventPrediction prediction)
    {
        IUIPrediction existing = Find(prediction);
        if (existing != null) return existing;

        Item item = CreateItem(prediction);
        uiPredictions.Add(item);
        TrackActive(item);
        return item;
    }

    /// <summary>
    /// Shows a prediction that arrived on a day (already passed).
    /// </summary>
    public void InsertPassedPrediction(EventPrediction prediction, int day)
    {
        IUIPrediction existing = Find(prediction);
        Item item = existing as Item;
        if (item == null)
        {
            item = CreateItem(prediction);
            uiPredictions.Add(item);
        }
        item.passed = true;
        item.revealed = true;
        item.Refresh();
        TrackActive(item);
    }

    private void TrackActive(Item item)
    {
        EventDefinition ev = item.prediction != null ? item.prediction.Event : null;
        if (ev == null) return;
        if (ev.IsMinor) activeMinor = item;
        else if (ev.IsWeather()) activeWeather = item;
        else if (ev.IsSeason()) activeSeason = item;
    }

    public IEnumerator AnimateInsertionOfPredictionCO(IUIPrediction uiPrediction, bool fastAnimation)
    {
        if (uiPrediction == null) yield break;
        if (!fastAnimation && !TConfig.I.SuperFastPassTurn_RemoveWaits)
            yield return new WaitForSeconds(insertionTime);
    }

    public IEnumerator RemovePredictionCO(IUIPrediction uiPrediction)
    {
        RemoveItem(uiPrediction as Item);
        yield return null;
    }

    private void RemoveItem(Item item)
    {
        if (item == null) return;
        uiPredictions.Remove(item);
        if (item == activeMinor) activeMinor = null;
        if (item == activeWeather) activeWeather = null;
        if (item == activeSeason) activeSeason = null;
        Destroy(item.gameObject);
    }

    /// <summary>
    /// The items of an ended continuous event go.
    /// </summary>
    public IEnumerator ContinuousEndingCO(EventLogic el)
    {
        if (el != null && el.Prediction != null)
            RemoveItem(Find(el.Prediction) as Item);
        yield return null;
    }

    public void RemoveActiveMinor() { RemoveItem(activeMinor); }
    public void RemoveActiveWeather() { RemoveItem(activeWeather); }
    public void RemoveActiveSeason() { RemoveItem(activeSeason); }

    /// <summary>
    /// The day is over: passed predictions that are no longer active leave the list.
    /// </summary>
    public void UpdateAllPredictions_EndOfTurn()
    {
        for (int i = uiPredictions.Count - 1; i >= 0; i--)
        {
            Item item = uiPredictions[i] as Item;
            if (item == null) continue;
            if (item.passed && (item.prediction == null || !item.prediction.saveData.active))
                RemoveItem(item);
            else
                item.Refresh();
        }
    }

    /// <summary>
    /// A new day: a prediction whose event arrived last night shows that event, as passed (it
    /// leaves the list at the end of a day once its event is no longer active).
    /// </summary>
    public void UpdateAllPredictions_StartOfTurn()
    {
        for (int i = 0; i < uiPredictions.Count; i++)
        {
            Item item = uiPredictions[i] as Item;
            if (item == null) continue;
            if (item.prediction != null && item.prediction.IsPassed())
            {
                item.passed = true;
                item.revealed = true;
            }
            item.Refresh();
        }
    }

    /// <summary>
    /// After a load, the controller's active predictions and the coming ones that were listed
    /// (seen in a vision) are listed again.
    /// </summary>
    public IEnumerator InitialisePostLoad()
    {
        Clear();
        EventController ec = Game.I.eventController;
        if (ec != null)
        {
            if (ec.activePredictionsList != null)
                foreach (var p in ec.activePredictionsList) InsertPassedPrediction(p, Game.CurrentDay);
            if (ec.nextPredictionsList != null)
                foreach (var p in ec.nextPredictionsList)
                    if (p.saveData.shown) InsertNewEventPrediction(p);
        }
        yield return null;
    }

    public void Clear()
    {
        for (int i = uiPredictions.Count - 1; i >= 0; i--)
        {
            Item item = uiPredictions[i] as Item;
            if (item != null) Destroy(item.gameObject);
        }
        uiPredictions.Clear();
        activeMinor = null;
        activeWeather = null;
        activeSeason = null;
    }
}
