using System.Collections;
using System.Collections.Generic;
using Cat.Localization;
using UnityEngine;

/// <summary>
/// One thing an event does, as a component on its logic's prefab: its kind, when it runs
/// (appearance, each turn, or once a choice is made), the chance it hits each target, and the
/// texts that describe it. EventEffect&lt;T&gt; performs it on the targets.
/// </summary>
public abstract class EventEffect : MonoBehaviour
{
    /// <summary>
    /// Value of the actions of the event being executed, summed by the effects; reset before each
    /// execution.
    /// </summary>
    public static int TotActionValue;

    [Header("Timing")]
    public EventTimingType timing = EventTimingType.Appearance;
    public bool alsoEachTurn;
    public bool isOptional;

    [Header("Chance")]
    [Range(0, 1)] public float chancePerTarget = 1f;
    public bool showOnlyIfHitTargets;

    [Header("Merge")]
    public bool isMergeSource;
    public bool isMergedInSelectionOnly;

    protected int nTargetsHit;
    protected SelectionResult actualSelectionResult = new SelectionResult();
    protected SelectionResult choiceSelectionResult = new SelectionResult();

    public abstract EffectType EffectType { get; }

    public EventTimingType Timing => timing;

    public bool IsOptional
    {
        get { return isOptional; }
        set { isOptional = value; }
    }

    public float ChancePerTarget => chancePerTarget;
    public bool ShowOnlyIfHitTargets => showOnlyIfHitTargets;
    public bool IsMergeSource => isMergeSource;
    public bool IsMergedInSelectionOnly => isMergedInSelectionOnly;
    public int NTargetsHit => nTargetsHit;

    public virtual bool IsScaleEffect => false;

    /// <summary>
    /// True when the effect waits for the player (a choice) before changing the world.
    /// </summary>
    public virtual bool RequiresPlayerAction => false;

    /// <summary>
    /// The kind of game element the effect targets, for its selection icon.
    /// </summary>
    public virtual GameDefinitionType SelectionType => GameDefinitionType.NONE;

    /// <summary>
    /// The selection the effect actually hit, for the results panel.
    /// </summary>
    public SelectionResult ActualSelectionResult => actualSelectionResult;

    /// <summary>
    /// The selection made inside the chosen option of a choice event.
    /// </summary>
    public SelectionResult ChoiceSelectionResult => choiceSelectionResult;

    public bool ShouldExecuteAtAppearance()
    {
        return timing == EventTimingType.Appearance || timing == EventTimingType.InstantFromChoice;
    }

    public bool ShouldExecuteAtEachTurn()
    {
        return timing == EventTimingType.Continuous || alsoEachTurn;
    }

    /// <summary>
    /// Whether the effect can run now; errorStr says why not.
    /// </summary>
    public virtual bool Check(out string errorStr)
    {
        errorStr = "";
        return true;
    }

    /// <summary>
    /// The amount the effect is shown with (resources given, turns...), signed.
    /// </summary>
    public virtual int GetEffectValueUI(bool showResult)
    {
        return 0;
    }

    #region Texts

    public string Key => "event_effect_" + EffectType;
    public virtual string TargetedKey => Key;
    public virtual string ResultKey => "result_" + Key;
    public virtual string TooltipKey => "tp_" + Key;
    /// <summary>
    /// Parameters of the effect's texts after the targets; slot 0 may be given the targets' text.
    /// </summary>
    public virtual string[] TooltipParams => new string[] { "" };
    public virtual string[] MergedTooltipParams => null;

    /// <summary>
    /// A chance or a share as a vague word: "few", "some", "many" or "all".
    /// </summary>
    public static string PercentToText(float percent)
    {
        string key;
        if (percent >= 1f) key = "vague_all";
        else if (percent >= 0.5f) key = "vague_many";
        else if (percent >= 0.2f) key = "vague_some";
        else key = "vague_few";
        return LocalizationEngine.GetText(key);
    }

    /// <summary>
    /// The vague word for an amount that grows with the threat: a share of the village when a
    /// percent is given, else a count per level.
    /// </summary>
    public static string TextForVagueThreat(float percent, int number)
    {
        if (percent > 0f)
            return PercentToText(Mathf.Clamp01(percent * 2));

        if (number >= 3) return LocalizationEngine.GetText("vague_many");
        if (number == 2) return LocalizationEngine.GetText("vague_some");
        return LocalizationEngine.GetText("vague_few");
    }

    #endregion

    /// <summary>
    /// Counts a hit and rolls the effect's chance for one target.
    /// </summary>
    protected bool RollHit()
    {
        if (chancePerTarget < 1f && !CRandom.I.RollControlled(chancePerTarget))
            return false;

        nTargetsHit++;
        return true;
    }

    protected void SetResult(int nHit)
    {
        actualSelectionResult = new SelectionResult
        {
            Number = nHit,
            IsPlural = nHit != 1,
            TargetsText = nHit.ToString(),
        };
        choiceSelectionResult = actualSelectionResult;
    }
}

/// <summary>
/// An effect on targets of type T: it can narrow down the targets its selector offers, performs
/// on each target (with the effect's chance) and reverts what must end with a continuous event.
/// </summary>
public abstract class EventEffect<T> : EventEffect
{
    /// <summary>
    /// Drops the targets the effect cannot act on.
    /// </summary>
    public virtual List<T> FilterTargets(List<T> targets)
    {
        if (targets == null) return targets;
        return targets.FindAll(CanAffect);
    }

    protected virtual bool CanAffect(T target)
    {
        return target != null;
    }

    public virtual IEnumerator PerformN(List<T> targets)
    {
        nTargetsHit = 0;
        if (targets != null)
        {
            // A copy: an effect can remove its own targets from the world.
            List<T> copy = new List<T>(targets);
            for (int i = 0; i < copy.Count; i++)
            {
                if (copy[i] == null || !RollHit()) continue;
                yield return PerformOn(copy[i]);
            }
        }
        SetResult(nTargetsHit);
    }

    public virtual IEnumerator PerformSingle(T target)
    {
        if (target == null || !RollHit())
            yield break;

        yield return PerformOn(target);
        SetResult(nTargetsHit);
    }

    /// <summary>
    /// What the effect does to one target.
    /// </summary>
    protected abstract IEnumerator PerformOn(T target);

    public virtual void Revert(List<T> targets)
    {
        if (targets == null) return;
        for (int i = 0; i < targets.Count; i++)
        {
            if (targets[i] != null)
                RevertOn(targets[i]);
        }
    }

    protected virtual void RevertOn(T target)
    {
    }
}
