/*
 * Copies an EventController's state into a serializable Payload in SetValues, writes it to or
 * reads it from storage under one key in Save and Load, and pours it back into a controller in
 * GetValues. Predictions and past events are stored as class and event IDs with their save data,
 * then mapped back to definitions through the controller's lookups on load. GetValues is a
 * coroutine: it restores the lists and flags first, then rebuilds one event logic per active
 * prediction, yielding a frame after each. Saving runs SetValues then Save; loading runs Load then
 * GetValues.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Saves the EventController: its own payload, the per-event data (hotness, chain locks), the
/// prediction queues and the past events. Predictions and events are written by ID and looked
/// up again in the loaded definitions; the active event logics are rebuilt from the active
/// predictions.
/// </summary>
public class EventControllerData : AbstractSaveData
{
    /// <summary>
    /// The whole payload is stored in SS under this single key.
    /// </summary>
    private const string KEY = "eventController";

    [Serializable]
    private class PredictionRecord
    {
        /// <summary>
        /// -1 means no class or no event; FromRecords leaves those references null.
        /// </summary>
        public int classID = -1;
        public int eventID = -1;
        public PredictionSaveData data;
    }

    [Serializable]
    private class EventDefRecord
    {
        public int eventID;
        public EventDefinition.SaveData data;
    }

    [Serializable]
    private class Payload
    {
        public EventControllerSaveData saveData = new EventControllerSaveData();
        public List<EventDefRecord> eventDefsData = new List<EventDefRecord>();
        public List<PredictionRecord> nextPredictions = new List<PredictionRecord>();
        public List<PredictionRecord> activePredictions = new List<PredictionRecord>();
        public List<PredictionRecord> pastPredictions = new List<PredictionRecord>();
        public List<int> pastEvents = new List<int>();
        public Dictionary<int, bool> blockedEventTraits = new Dictionary<int, bool>();
        public Dictionary<int, bool> eventTriggeredByScaleSeen = new Dictionary<int, bool>();
        public Dictionary<int, bool> eventOfClassWitnessed = new Dictionary<int, bool>();
        public List<int> eventOfSeverityWitnessed = new List<int>();
        public Dictionary<int, int> classHotness = new Dictionary<int, int>();
        public bool anEventHasBeenSeen;
        public bool theOracleHasAppeared;
        public int initialEventsSequenceIndex;
        public int nMissedEventPredictions;
    }

    private Payload payload = new Payload();

    public void Connect(EventController eventController)
    {
    }

    public void SetValues(EventController ec)
    {
        // A fresh payload is built each time, so nothing from an earlier save is left over.
        payload = new Payload();
        payload.saveData = ec.saveData;
        if (ec.additionalEventDefData != null)
        {
            foreach (var pair in ec.additionalEventDefData)
            {
                payload.eventDefsData.Add(new EventDefRecord { eventID = pair.Key, data = pair.Value });
            }
        }
        payload.nextPredictions = ToRecords(ec.nextPredictionsList);
        payload.activePredictions = ToRecords(ec.activePredictionsList);
        payload.pastPredictions = ToRecords(ec.pastPredictionsList);
        // Null events are dropped and the rest are reduced to their IDs.
        payload.pastEvents = ec.pastEventsList == null ? new List<int>() : ec.pastEventsList.Where(e => e != null).Select(e => e.ID).ToList();
        // Null collections are replaced by empty ones, so every payload field is set.
        payload.blockedEventTraits = ec.blockedEventTraits ?? new Dictionary<int, bool>();
        payload.eventTriggeredByScaleSeen = ec._anEventTriggeredByScaleHasBeenSeen ?? new Dictionary<int, bool>();
        payload.eventOfClassWitnessed = ec._eventOfClassWitnessed ?? new Dictionary<int, bool>();
        payload.eventOfSeverityWitnessed = ec._eventOfSeverityWitnessed ?? new List<int>();
        payload.classHotness = ec.eventClassChooser != null ? ec.eventClassChooser.classHotness : new Dictionary<int, int>();
        payload.anEventHasBeenSeen = ec._anEventHasBeenSeen;
        payload.theOracleHasAppeared = ec._theOracleHasAppeared;
        payload.initialEventsSequenceIndex = ec.initialEventsSequenceIndex;
        payload.nMissedEventPredictions = ec.nMissedEventPredictions;
    }

    private static List<PredictionRecord> ToRecords(List<EventPrediction> predictions)
    {
        List<PredictionRecord> records = new List<PredictionRecord>();
        if (predictions == null)
        {
            return records;
        }
        foreach (var p in predictions)
        {
            // An active event keeps counting down in its logic: its remaining turns are taken now.
            if (p.EventLogic != null)
            {
                // This writes into the prediction's own save data, so the controller's prediction
                // changes too, not just the record.
                p.saveData.remainingTurns = p.EventLogic.GetRemainingTurns();
            }
            // A missing class or event is written as -1.
            records.Add(new PredictionRecord
            {
                classID = p.eventClass != null ? p.eventClass.ID : -1,
                eventID = p.Event != null ? p.Event.ID : -1,
                data = p.saveData
            });
        }
        return records;
    }

    public void Save()
    {
        SS.SetSerialized(KEY, payload);
    }

    public void Load()
    {
        payload = SS.GetSerializedOrNew<Payload>(KEY);
    }

    /// <summary>
    /// Needs the event definitions and classes loaded (the boot does that). The chain links of the
    /// predictions are resolved only once every prediction is back in its list.
    /// </summary>
    public IEnumerator GetValues(EventController ec)
    {
        // A null stored save data gives the controller a fresh one.
        ec.saveData = payload.saveData ?? new EventControllerSaveData();

        if (ec.additionalEventDefData == null)
        {
            ec.additionalEventDefData = new Dictionary<int, EventDefinition.SaveData>();
        }
        // Entries are merged into the existing dictionary: loaded IDs overwrite their entries and
        // other entries stay.
        foreach (var record in payload.eventDefsData)
        {
            ec.additionalEventDefData[record.eventID] = record.data ?? new EventDefinition.SaveData();
        }

        ec.nextPredictionsList = FromRecords(ec, payload.nextPredictions);
        ec.activePredictionsList = FromRecords(ec, payload.activePredictions);
        ec.pastPredictionsList = FromRecords(ec, payload.pastPredictions);
        // IDs that GetEventByID does not resolve are dropped, so the restored list can be shorter
        // than the saved one.
        ec.pastEventsList = payload.pastEvents.Select(ec.GetEventByID).Where(e => e != null).ToList();

        List<EventPrediction> all = ec.nextPredictionsList.Concat(ec.activePredictionsList).Concat(ec.pastPredictionsList).ToList();
        foreach (var p in all)
        {
            // InitPostLoad runs on the predictions of all three lists before any event logic is
            // rebuilt below.
            p.InitPostLoad();
        }
        // New predictions take UIDs after the loaded ones.
        int maxUID = all.Count > 0 ? all.Max(p => p.saveData.UID) : 0;
        while (EventPrediction.UIDs.Get() < maxUID)
        {
        }

        ec.blockedEventTraits = payload.blockedEventTraits ?? new Dictionary<int, bool>();
        ec._anEventTriggeredByScaleHasBeenSeen = payload.eventTriggeredByScaleSeen ?? new Dictionary<int, bool>();
        ec._eventOfClassWitnessed = payload.eventOfClassWitnessed ?? new Dictionary<int, bool>();
        ec._eventOfSeverityWitnessed = payload.eventOfSeverityWitnessed ?? new List<int>();
        // Hotness is merged into the chooser's existing table; without a chooser it is not
        // restored.
        if (ec.eventClassChooser != null && payload.classHotness != null)
        {
            foreach (var pair in payload.classHotness)
            {
                ec.eventClassChooser.classHotness[pair.Key] = pair.Value;
            }
        }
        ec._anEventHasBeenSeen = payload.anEventHasBeenSeen;
        ec._theOracleHasAppeared = payload.theOracleHasAppeared;
        ec.initialEventsSequenceIndex = payload.initialEventsSequenceIndex;
        ec.nMissedEventPredictions = payload.nMissedEventPredictions;

        // The events still running come back as logics, with their remaining turns and choices.
        foreach (var p in ec.activePredictionsList)
        {
            // An active prediction whose event did not resolve gets no logic and causes no frame
            // yield.
            if (p.Event == null)
            {
                continue;
            }
            EventLogic logic = ec.LoadActiveEventFromData(p.Event, p);
            if (logic != null)
            {
                p.AssignLogic(logic);
            }
            // One frame passes per active prediction with an event, whether or not a logic came
            // back; three such predictions take three frames.
            yield return null;
        }
    }

    private static List<EventPrediction> FromRecords(EventController ec, List<PredictionRecord> records)
    {
        List<EventPrediction> predictions = new List<EventPrediction>();
        if (records == null)
        {
            return predictions;
        }
        foreach (var record in records)
        {
            EventPrediction p = new EventPrediction();
            p.saveData = record.data ?? new PredictionSaveData();
            // A negative ID leaves the class or event null without calling the lookup.
            p.eventClass = record.classID >= 0 ? ec.GetClassByID(record.classID) : null;
            p.Event = record.eventID >= 0 ? ec.GetEventByID(record.eventID) : null;
            predictions.Add(p);
        }
        return predictions;
    }

    public override string ToString()
    {
        // The counts come from the payload, so they reflect the last SetValues or Load rather than
        // the live controller.
        return $"Events: {payload.nextPredictions.Count} coming, {payload.activePredictions.Count} active, " +
               $"{payload.pastPredictions.Count} passed, {payload.pastEvents.Count} past events";
    }
}
