/*
 * Chooses which event class to foretell next, in two ways. ChoosePredictionEventClass makes a
 * single weighted random pick among all classes, with weights from configured chances raised by a
 * per-class hotness counter. ChooseCircumstanceEventClass instead rolls each class on its own
 * chance, derived from the gap between its scale's missing and displayed gem totals, and keeps the
 * highest-chance winner. Hotness is keyed by class ID; IncreaseChanceHotness adds turns and each
 * prediction pass takes one away. SetEventClassesList must run before any other method, because it
 * stores the class list and seeds every hotness entry the lookups rely on.
 */
using System.Linq;
using UnityEngine;

public class EventClassChooser
{
    /// <summary>
    /// Random source for the independent per-class rolls in the circumstantial choice.
    /// </summary>
    CRandom random;
    public EventClassChooser(CRandom random) {
        this.random = random;
        classHotness = new System.Collections.Generic.Dictionary<int, int>();
    }

    System.Collections.Generic.List<EventClass> classes;
    /// <summary>
    /// Remaining hot turns per class ID; any positive value makes GetEventClassChance add the
    /// hotness bonus.
    /// </summary>
    public System.Collections.Generic.Dictionary<int,int> classHotness;

    public void SetEventClassesList (System.Collections.Generic.List<EventClass> classes ) {
        this.classes = classes;
        foreach (var ec in classes) {
            classHotness[ec.ID] = 0;
        }
    }

    /// <summary>
    /// Zeroes hotness for the stored classes, so it needs SetEventClassesList to have run first.
    /// </summary>
    public void ResetState() {
        foreach (var ec in classes) {
            classHotness[ec.ID] = 0;
        }
    }

    public void IncreaseChanceHotness (EventClass ec, int nTurns) {
        classHotness[ec.ID] += nTurns;
    }

    /// <summary>
    /// Starts from the PConfig chance; while the class is hot it adds EventClassHotnessBonus and
    /// then lifts the result to at least EventClassHotnessMinimum. With base 0.05, bonus 0.1 and
    /// minimum 0.3, the sum 0.15 is raised to 0.3.
    /// </summary>
    public float GetEventClassChance (EventClass ec) {
        var chance = PConfig.I.GetEventClassChance(ec);
        if (classHotness[ec.ID] > 0) { //hot events get a steep bonus
            chance += GConfig.I.EventClassHotnessBonus;
            chance = Mathf.Max(chance, GConfig.I.EventClassHotnessMinimum);
        }
        return chance;
    }

    public void ChoosePredictionEventClass(out bool predicting, out EventClass chosenClass, out bool forcedPred) {
        // A forced testing class returns at once, so hotness does not decay on that pass.
        if (TConfig.I.allowTestingValues && TConfig.I.forcedEventClass != null) {
            predicting = true;
            chosenClass = TConfig.I.forcedEventClass;
            forcedPred = true;
            return;
        }
        
        var str = string.Format("EC at day {0} choosing with chances: ", Game.CurrentDay);
        predicting = true;
        System.Collections.Generic.List<PredictedEventClass> predictions = new System.Collections.Generic.List<PredictedEventClass>();
        System.Collections.Generic.List<float> weights = new System.Collections.Generic.List<float>();
        for (int iEC = 0; iEC < classes.Count; iEC++) {
            var ec = classes[iEC];
            float chance = GetEventClassChance(ec);
            // Classes already arriving within vision range plus delta get zero weight and cannot
            // be drawn.
            if(Game.I.eventController.ArrivesInVisionRangePlusDelta(ec))
                chance = 0;
            if (ScalesHandler.I.GetRawValue(ec.scale, true, true) == 0)//Cannot predict completed classes!
                chance = 0;
            // Hotness decays by one for every class on each pass, including those zeroed above, so
            // a class heated for 3 turns keeps its bonus for 3 passes.
            if (classHotness[ec.ID]>0)
                classHotness[ec.ID]--;
            if(DConfig.I.eventClassChooserVerbose)
                str += string.Format("\n{0} Weight({1})", ec.name, chance);
            // Predictions and weights are filled in the same order, so index i in each refers to
            // the same class.
            predictions.Add(new PredictedEventClass(ec, chance));
            weights.Add(chance);
        }
        //We verify that if we have no chances, we return no event.
        if (weights.Sum() == 0)
        {
            // With every weight zero the weighted pick is skipped and no class is predicted.
            predicting = false;
            chosenClass = null;
            forcedPred = false;
            CLog(str);
            return;
        }
        var prediction = RandomUtilities.WeightedSelect(predictions.ToArray(), weights.ToArray());
        predicting = true;
        chosenClass = prediction.ec;
        str += "\n Choosing " + prediction.ec.name;
        CLog(str);
        forcedPred = false;
    }
    void CLog(string s)
    {
        if (!DConfig.I.eventClassChooserVerbose)
            return;
        Debug.Log("[EC Chooser] " + s);
    }
    /// <summary>
    /// Lists each class chance and the probability that at least one fires if each were rolled
    /// independently, 1 minus the product of (1 - chance): chances 0.1 and 0.2 give 1 - 0.9 * 0.8 =
    /// 0.28.
    /// </summary>
    public string PrintEventClassChances() {
        string str = "";
        float notChance = 1f;
        foreach (var ec in classes) {
            float chance = GetEventClassChance(ec);

            str += string.Format("{0} Chance({1})\n", ec.name, chance);
            notChance *= (1 - chance);
        }
        notChance = 1 - notChance;
        str = string.Format("Total chance of a new event: {0}\n{1}", notChance, str);
        return str;
    }

    private class PredictedEventClass {
        public EventClass ec;
        public float chance;

        public PredictedEventClass(EventClass ec, float chance) {
            this.ec = ec;
            this.chance = chance;
        }
    }

    /// <summary>
    /// Only upcoming events of these natures cancel a circumstantial prediction for their class.
    /// </summary>
    static EventNature[] naturesToConsiderForCircumstantial = new EventNature[] { EventNature.Risk, EventNature.ToBe, EventNature.Boss, EventNature.Season };

    /// <summary>
    /// This check is a chance for each eventClass. That means that several event classes can prevail.
    /// </summary>
    public void ChooseCircumstanceEventClass(out bool predicting, out EventClass chosenClass) {

        var str = string.Format("EC at day {0} choosing with chances: ", Game.CurrentDay);

        float notChance = 1f;
        //get the highest chance prediction

        System.Collections.Generic.List<PredictedEventClass> predictions = new System.Collections.Generic.List<PredictedEventClass>();
        foreach (var ec in classes) {
            float chance = 0;
            var comingUp = Game.I.eventController.EventComingUpFor(ec, naturesToConsiderForCircumstantial);
            var enabled = Game.I.scalesHandler.GetBalance(ec.scale).saveData.Enabled;
            // A class is skipped with zero chance when a matching event is already coming up or
            // its scale balance is disabled.
            if (comingUp || !enabled) { //cancel circ predictions if the event will come up
                chance = 0;
            }
            else {
                var missingTot = Game.I.scalesHandler.GetTotGemValue(ec.scale, false);
                var displayTot = Game.I.scalesHandler.GetTotGemValue(ec.scale, true);
                // Chance rises linearly with the gap between the missing and displayed gem totals,
                // reaching 0 at CircumstantialPredictionEmptyAt and 1 at
                // CircumstantialPredictionFullAt. With empty 2, full 6 and a gap of 4, (4 - 2) /
                // (6 - 2) = 0.5. Only negative results are clamped.
                chance = (missingTot - displayTot - GConfig.I.CircumstantialPredictionEmptyAt) / (GConfig.I.CircumstantialPredictionFullAt - GConfig.I.CircumstantialPredictionEmptyAt);
                if( chance < 0)
                    chance = 0;
                if (DConfig.I.eventClassChooserVerbose)
                    str += string.Format("\n{0} Chance({1})", ec.name, chance);
                // Each class is rolled independently, so several classes can pass in the same
                // pass.
                if (random.RollControlled(chance)) {
                    if (DConfig.I.eventClassChooserVerbose)
                        str += " OK!";
                    predictions.Add(new PredictedEventClass(ec, chance));
                }
            }
            // notChance only feeds the log text; skipped classes contribute a factor of 1.
            notChance *= (1 - chance);
        }
        notChance = 1 - notChance;
        str = string.Format("Total chance of a new event: {0}\n{1}", notChance, str);

        if (predictions.Count == 0) {
            predicting = false;
            chosenClass = null;
            CLog(str);
            return;
        }

        // When several classes passed their rolls, only the one with the highest chance is
        // returned.
        var prediction = predictions.MaxBy((eventClass) => eventClass.chance);
        predicting = true;
        chosenClass = prediction.ec;

        str += "\n Choosing " + prediction.ec.name;
        CLog(str);
    }
}
