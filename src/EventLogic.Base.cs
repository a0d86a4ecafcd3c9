using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The part of an event's logic that does not depend on its target type: the definition it runs
/// for, its components (selectors, effects, constraints, animations, all found on its prefab), the
/// prediction it fulfils, the turns it still lasts and the FX it shows. EventLogic&lt;T,S,E,A&gt;
/// fills in the typed selection, execution and animation.
/// </summary>
public abstract class EventLogic : MonoBehaviour
{
    [Header("Definition")]
    public EventDefinition eventDefinition;

    [Header("Components")]
    public EventSelector[] selectors = new EventSelector[0];
    public EventEffect[] effects = new EventEffect[0];
    public EventConstraint[] constraints = new EventConstraint[0];
    public EventAnimation[] animations = new EventAnimation[0];

    [Header("FX")]
    public GameObject appearanceAnimationFx;
    public GameObject continuousAnimationFx;
    protected GameObject appearanceAnimationFxGo;
    protected GameObject continuousAnimationFxGo;

    /// <summary>
    /// Value of the actions the event performed on the village (tags given...), summed up while it
    /// runs and read by the balance report.
    /// </summary>
    [HideInInspector]
    public int AddedActionValue;

    private int remainingTurns;

    public EventPrediction Prediction { get; set; }

    public EventDefinition GetEventDefinition()
    {
        return eventDefinition;
    }

    /// <summary>
    /// Ties the logic to its definition and collects its components; the remaining turns start
    /// from the definition's duration.
    /// </summary>
    public virtual void BuildEventLogic(EventDefinition e)
    {
        eventDefinition = e;

        // Every logic carries the effect of its data (its appearance runs it).
        if (GetComponent<DataDrivenEventEffect>() == null)
            gameObject.AddComponent<DataDrivenEventEffect>();

        selectors = GetComponents<EventSelector>();
        // The data's own effect is run apart (at the appearance), so it is not among the effects.
        effects = System.Array.FindAll(GetComponents<EventEffect>(), ef => !(ef is DataDrivenEventEffect));
        constraints = GetComponents<EventConstraint>();
        animations = GetComponents<EventAnimation>();

        for (int i = 0; i < selectors.Length; i++)
        {
            selectors[i].RelatedEventLogic = this;
        }

        remainingTurns = e != null ? e.LastingTurns : 0;
        AddedActionValue = 0;
    }

    #region Duration

    /// <summary>
    /// A choice event lasts as its chosen option does; any other as its definition says.
    /// </summary>
    public bool Continuous
    {
        get
        {
            if (eventDefinition == null) return false;

            if (eventDefinition.IsChoice())
            {
                PoseChoiceEventEffect pose = GetComponentInChildren<PoseChoiceEventEffect>();
                if (pose != null && pose.chosenChoice != null)
                    return EventDefinition.IsContinuous(pose.chosenChoice.Duration);
            }

            return EventDefinition.IsContinuous(eventDefinition.Duration);
        }
    }

    public int GetRemainingTurns()
    {
        return remainingTurns;
    }

    public void ForceRemainingTurns(int turns)
    {
        remainingTurns = turns;
    }

    public void DecreaseRemainingTurns()
    {
        if (remainingTurns > 0)
            remainingTurns--;
    }

    public bool HasFinishedRemainingTurns()
    {
        return remainingTurns <= 0;
    }

    /// <summary>
    /// A continuous event acts again each turn only while it lasts and has per-turn effects.
    /// </summary>
    public bool CheckContinuousExecution()
    {
        return Continuous && remainingTurns > 0 && HasContinuousExecutionEvents();
    }

    #endregion

    #region Choices

    /// <summary>
    /// The option of a choice event whose path (its object's name) is given.
    /// </summary>
    public EventChoice GetChoice(string choicePath)
    {
        EventChoice[] choices = GetComponentsInChildren<EventChoice>(true);
        for (int i = 0; i < choices.Length; i++)
        {
            if (choices[i].Path == choicePath)
                return choices[i];
        }

        Debug.LogError("No choice " + choicePath + " in event logic " + name);
        return choices.Length > 0 ? choices[0] : null;
    }

    #endregion

    #region Checks

    /// <summary>
    /// Selects the targets for real (continuousState: a later turn of a continuous event) and
    /// checks that the event can run on them.
    /// </summary>
    public bool PrepareAndCheckExecution(out string checkError, bool continuousState)
    {
        PrepareExecution();
        ActivateSelectors(continuousState, false);
        return CheckExecution(out checkError, continuousState);
    }

    /// <summary>
    /// Checks the event without changing the world: the selectors only estimate whether a
    /// selection is possible, or select in check mode.
    /// </summary>
    public bool JustCheckExecution(out string checkError, bool estimateSelectors = false)
    {
        if (!estimateSelectors)
            ActivateSelectors(false, true);

        return CheckExecution(out checkError, false, estimateSelectors);
    }

    public bool ConstraintsAllValid(out string errorStr)
    {
        errorStr = "";
        if (TConfig.I.ignoreEventConstraints)
            return true;

        for (int i = 0; i < constraints.Length; i++)
        {
            if (!constraints[i].CheckValidity(false, out string err))
            {
                errorStr = constraints[i].GetType().Name + (string.IsNullOrEmpty(err) ? "" : ": " + err);
                return false;
            }
        }

        return true;
    }

    protected abstract bool CheckExecution(out string checkError, bool continuousState, bool estimateSelectors = false);

    protected abstract void ActivateSelectors(bool continuousState, bool checkOnly);

    public abstract bool HasContinuousExecutionEvents();

    public abstract bool CanLimitChainDepth { get; }

    #endregion

    #region Targets

    public abstract IEnumerable<IGameplayElement> GameElements { get; }

    public abstract int TargetsCount { get; }

    public abstract string SelectionNumberText { get; }

    public abstract SelectionResult PotentialSelectionResult { get; }

    /// <summary>
    /// The unique ids of the targets that have one (pips).
    /// </summary>
    public virtual IEnumerable<int> GetTargetUIDS()
    {
        yield break;
    }

    #endregion

    /// <summary>
    /// A guess of the value of what the event does at a threat, for the balance report: the
    /// targets its selectors would take times its effects (and tags, when asked), plus its
    /// effects without targets and the bonus given.
    /// </summary>
    public float EstimatedActionValue(int threat, int bonus, bool withTags)
    {
        int targeted = 0;
        int untargeted = 0;
        for (int i = 0; i < effects.Length; i++)
        {
            if (effects[i] == null || effects[i].EffectType == EffectType.NONE) continue;
            if (effects[i] is VoidEventEffect) untargeted++;
            else targeted++;
        }

        if (withTags && eventDefinition != null)
        {
            if (eventDefinition.TagAssignments != null) targeted += eventDefinition.TagAssignments.Length * BalanceHelper.TagAV;
            if (eventDefinition.ConnectionAssignments != null) targeted += eventDefinition.ConnectionAssignments.Length * BalanceHelper.TagAV;
        }

        float nTargets = 0f;
        int villageSize = Game.I != null && Game.I.pipsHandler != null ? Game.I.pipsHandler.VillageSize : 0;
        for (int i = 0; i < selectors.Length; i++)
        {
            EventSelector sel = selectors[i];
            if (sel == null) continue;
            if (sel.select_all) nTargets += villageSize;
            else if (sel.IsPercentBased) nTargets += villageSize * sel.ActualSelectionPercent(threat, false);
            else nTargets += sel.ActualSelectionN(threat);
        }

        return nTargets * targeted + untargeted + bonus;
    }

    #region Execution

    public virtual void PrepareExecution()
    {
    }

    public abstract IEnumerator InternalExecutionCO(EffectType onlyForEffect);

    public abstract IEnumerator EndExecutionCO();

    public abstract IEnumerator PerformAdditionalEffects(EventEffect[] newEffects, EffectType onlyForEffect = EffectType.NONE);

    #endregion

    #region Animation

    public virtual void PrepareAnimation()
    {
    }

    public abstract IEnumerator StartAppearanceAnimationCO(bool skipAnimations);

    public abstract IEnumerator ContinuousEachTurnAnimationCO();

    public abstract IEnumerator LoadEventAnimationsCO();

    /// <summary>
    /// Removes the FX the event shows; the typed logic reverts its animations first.
    /// </summary>
    public virtual IEnumerator EndAnimationCO()
    {
        EndAppearanceAnimation();
        if (continuousAnimationFxGo != null)
        {
            SpecialFXHandler.CleanDestroyFX(continuousAnimationFxGo);
            continuousAnimationFxGo = null;
        }
        yield return null;
    }

    /// <summary>
    /// The appearance is over: its FX goes, the continuous one stays.
    /// </summary>
    public void EndAppearanceAnimation()
    {
        if (appearanceAnimationFxGo != null)
        {
            SpecialFXHandler.CleanDestroyFX(appearanceAnimationFxGo);
            appearanceAnimationFxGo = null;
        }
    }

    public abstract void ShowGlobalFX();

    public abstract void ShowFXOnAllTargets();

    /// <summary>
    /// Spawns the appearance FX and, for a continuous event, the continuous one, on the target or
    /// (no target) under the logic, to be placed by the caller.
    /// </summary>
    protected void ShowAnimationFX(GameWorldElement target, string fxName)
    {
        Transform parent = target != null ? target.transform : transform;

        if (appearanceAnimationFx != null && appearanceAnimationFxGo == null)
        {
            appearanceAnimationFxGo = Instantiate(appearanceAnimationFx, parent);
            if (!string.IsNullOrEmpty(fxName)) appearanceAnimationFxGo.name = fxName;
        }

        if (Continuous && continuousAnimationFx != null && continuousAnimationFxGo == null)
        {
            continuousAnimationFxGo = Instantiate(continuousAnimationFx, parent);
            if (!string.IsNullOrEmpty(fxName)) continuousAnimationFxGo.name = fxName;
        }
    }

    #endregion

    #region Destruction

    /// <summary>
    /// Ends the animations and destroys the logic's object (clearing the controller's events).
    /// </summary>
    public IEnumerator DestroyEventLogicCO()
    {
        yield return EndAnimationCO();
        FinalDestroy();
    }

    public void FinalDestroy()
    {
        EndAppearanceAnimation();
        if (continuousAnimationFxGo != null)
        {
            SpecialFXHandler.CleanDestroyFX(continuousAnimationFxGo);
            continuousAnimationFxGo = null;
        }

        if (gameObject != null)
            Destroy(gameObject);
    }

    #endregion
}
