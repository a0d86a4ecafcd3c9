using System.Collections;
using UnityEngine;

/// <summary>
/// Poses the choice of a choice event: one of its EventChoice children gets chosen (the first is
/// the default when nobody picks one), the choice is kept in the prediction's save data, and the
/// chosen option's effects run when its animation triggers them.
/// </summary>
public class PoseChoiceEventEffect : VoidEventEffect
{
    public EventChoice chosenChoice;

    public override EffectType EffectType => EffectType.Choice;

    public override bool RequiresPlayerAction => true;

    public EventChoice[] Choices => GetComponentsInChildren<EventChoice>(true);

    /// <summary>
    /// Picks an option (from the player or the game) and records its path.
    /// </summary>
    public void Choose(EventChoice choice)
    {
        chosenChoice = choice;
        EventLogic el = GetComponentInParent<EventLogic>();
        if (el != null && el.Prediction != null && choice != null)
            el.Prediction.saveData.choicePath = choice.Path;
    }

    /// <summary>
    /// Restores a choice made before a load.
    /// </summary>
    public void ForceChoice(string choicePath)
    {
        EventChoice[] choices = Choices;
        for (int i = 0; i < choices.Length; i++)
        {
            if (choices[i].Path == choicePath)
            {
                chosenChoice = choices[i];
                return;
            }
        }
        Debug.LogError("No choice " + choicePath + " in " + name);
    }

    protected override IEnumerator PerformVoid()
    {
        if (chosenChoice == null)
        {
            EventChoice[] choices = Choices;
            if (choices.Length > 0)
                Choose(choices[0]);
        }

        // Without a sequence that triggers the chosen option's effects, they run now.
        if (chosenChoice != null && !HasChoiceEffectsAnimation())
            yield return RunChosenEffects(EffectType.NONE);

        yield return null;
    }

    private bool HasChoiceEffectsAnimation()
    {
        EventLogic el = GetComponentInParent<EventLogic>();
        if (el == null) return false;

        foreach (var mini in el.GetComponentsInChildren<ExecEffectMiniAnimation>(true))
        {
            if (mini.areChoiceEffects) return true;
        }
        return false;
    }

    private IEnumerator RunChosenEffects(EffectType onlyForEffect)
    {
        EventLogic el = GetComponentInParent<EventLogic>();
        if (el == null)
            yield break;

        yield return el.PerformAdditionalEffects(chosenChoice.GetComponents<EventEffect>(), onlyForEffect);
    }

    /// <summary>
    /// Runs the chosen option's effects (only those of one kind, unless NONE).
    /// </summary>
    public IEnumerator TriggerChoiceEffects(EffectType onlyForEffect)
    {
        if (chosenChoice == null)
            yield return PerformVoid();
        if (chosenChoice == null)
            yield break;

        yield return RunChosenEffects(onlyForEffect);
    }
}
