/*
 * Plays an event's scripted sequence: it gathers the creatures involved, runs the child
 * mini-animations for the current timing, then undoes their side effects. AnimateAllGeneralCO
 * chooses a loading path or a normal path. The loading path only rewires logic, selects creatures
 * and replays mini-animations. The normal path also holds the selected creatures under event
 * control while they play, then unpauses them and every pip before calling ClearPostAnimation.
 * RevertAnimation tears down sounds, effects and creatures scoped to a revert. The latest
 * selection is kept in a static list so a sequence under an EventChoice can reuse it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cat.Localization;
using Newtonsoft.Json;
using UnityEngine;

public partial class StartSequenceGeneralAnimation : EventAnimation
{
    /// <summary>
    /// Each selection flag below adds a group of creatures in FilterSelectedCreatures; groups
    /// combine and duplicates are not removed.
    /// </summary>
    public bool getTheTargets = true;
    public bool getTheElder;
    public bool getAllPips;
    public bool GetDefenders;
    public bool GetBuildingWorkers;
    public bool GetBuildingDwellers;
    /// <summary>
    /// When set, a creature of this definition is spawned at selection time and destroyed when the
    /// normal path ends.
    /// </summary>
    public CreatureDefinition spawnedCreatureDef;
    /// <summary>
    /// Optional root searched for mini-animations when no MiniAnimGroup exists; without it this
    /// object's children are used.
    /// </summary>
    public GameObject minisGo;

    public PipSelectionFilters otherPipsFilters = new PipSelectionFilters();
    /// <summary>
    /// For continuous timing, keeps the existing data.selectedCreatures instead of rebuilding them.
    /// </summary>
    public bool keepTheSameSelectionForContinuous;

    public bool IsActualEvent;

    private Creature spawnedCreature;
    protected List<MiniAnimGroup> miniAnimGroups;

    /// <summary>
    /// True when an EventChoice sits on this object; selection then reuses the static
    /// latestSelectedCreatures list instead of building a new one.
    /// </summary>
    public bool useParentSelectedCreatures
    {
        get
        {
            return GetComponent<EventChoice>() != null;
        }
    }

    [Header("READ ONLY")]
    public SSGAData LatestData;

    public OutStructure sharedOutStructure;

    public static SSGAData StaticLatestData;

    /// <summary>
    /// Shared by all instances: the most recent selection built by FilterSelectedCreatures.
    /// </summary>
    public static List<Creature> latestSelectedCreatures;


    public override IEnumerator AnimateAllGeneralCO(SSGAData data, bool _fastSharedAnimations = false, bool skipAnimations = false)
    {
        IsActualEvent = true;
        // Stored before branching so that both paths see the flag.
        fastSharedAnimations = _fastSharedAnimations;
        if (this.IsLoading)
        {
            yield return LoadAnimateCO(data, this);
        }
        else
        {
            yield return AnimateCO(data, skipAnimations);
        }
    }

    public bool fastSharedAnimations;
    /// <summary>
    /// Debug switch that flags the selected creatures' movement while the normal path plays.
    /// </summary>
    static bool DEBUG_PIP_MOVEMENTS = false;
    /// <summary>
    /// Order matters here: logic replacement and selection come first, creatures are under event
    /// control only while mini-animations play, and cleanup runs after every creature has been
    /// released.
    /// </summary>
    IEnumerator AnimateCO(SSGAData data, bool skipAnimations)
    {
        ReplaceLogics();
        FilterSelectedCreatures(data);
        if (DEBUG_PIP_MOVEMENTS)
            data.selectedCreatures.ForEach(c => c.DEBUG_MOVEMENT = true);
        if (DConfig.I.animSequencesVerbose)
            Debug.Log("[AnimSeq] PERFORM: Sequence animation named " + this.name);
        CreaturesUtils.SetEventControlled(data.selectedCreatures, true);
        yield return TriggerMiniAnimsCO(data, this, skipAnimations);
        CreaturesUtils.SetEventControlled(data.selectedCreatures, false);
        if (DEBUG_PIP_MOVEMENTS)
            data.selectedCreatures.ForEach(c => c.DEBUG_MOVEMENT = false);
        // After playback each selected creature stops speaking and unpauses; every pip in the game
        // is then unpaused as well, not only the selected ones.
        for (int selIndex = 0; selIndex < data.selectedCreatures.Count; selIndex++)
        {
            var sel = data.selectedCreatures[selIndex];
            sel.StopSpeaking();
            sel.UnpauseAllLogic();
        }
        //Unpause All..!
        var pips = Game.I.pipsHandler.GetAllPips();
        for (int pIndex = 0; pIndex < pips.Count; pIndex++)
        {
            var pip = pips[pIndex];
            pip.UnpauseAllLogic();
        }
        // The creature spawned from spawnedCreatureDef is destroyed here, apart from the data's
        // own delete lists handled in ClearPostAnimation.
        if (spawnedCreature != null)
            spawnedCreature.FinalDestroy();
        ClearPostAnimation(data);
        if (DConfig.I.animSequencesVerbose)
            Debug.LogError("ENDED: Sequence animation");
    }

    /// <summary>
    /// The loading path skips event control, unpausing and cleanup, and passes the given ssga on to
    /// the groups.
    /// </summary>
    public IEnumerator LoadAnimateCO(SSGAData data, StartSequenceGeneralAnimation ssga)
    {
        ReplaceLogics();
        FilterSelectedCreatures(data);
        yield return TriggerMiniAnimsCO(data, ssga);
    }
    IEnumerator TriggerMiniAnimsCO(SSGAData data, StartSequenceGeneralAnimation ssga, bool skipAnimations = false)
    {
        // Every mini-animation under this object gets a back-reference before anything runs.
        var minis = GetComponentsInChildren<AbstractMiniAnimation>();
        foreach (var mini in minis)
        {
            mini.ssga = this;
        }
        // When groups exist they take over: each group whose Timing equals CurrentTiming runs in
        // child order, one after another, and loose minis are not triggered from here.
        miniAnimGroups = new List<MiniAnimGroup>(GetComponentsInChildren<MiniAnimGroup>());
        if (miniAnimGroups != null && miniAnimGroups.Count>0)
        {
        
            for (int iGroup = 0; iGroup < miniAnimGroups.Count; iGroup++)
            {
                var group = miniAnimGroups[iGroup];
                if (group.Timing == CurrentTiming)
                {
                    Cat.Debug.LogIf(DConfig.I.eventMiniAnimsVerbose, "MiniAnim - group " + group.name);
                    yield return group.AnimateCO(data, IsLoading, ssga, skipAnimations);
                }
            }
        }
        else
        {
            // Without groups, minis come from minisGo when it is set and run only for synced
            // timing; while loading, only minis flagged NeedsLoad run.
            minis = minisGo != null ? minisGo.GetComponentsInChildren<AbstractMiniAnimation>() : GetComponentsInChildren<AbstractMiniAnimation>();
            if (CurrentTiming == EventTimingType.Synced)
            {
                for (int iMini = 0; iMini < minis.Length; iMini++)
                {
                    var mini = minis[iMini];
                    if (!IsLoading || mini.NeedsLoad)
                    {
                        Cat.Debug.LogIf(DConfig.I.eventMiniAnimsVerbose, string.Format("MiniAnim - {0} to {1} targets", mini.GetType(), data.currentTargets.Count));
                        mini.ssga = this;
                        mini.skipAnimations = skipAnimations;
                        yield return mini.TriggerCO(data);
                    }
                }
            }
        }

    }

    /// <summary>
    /// The child search is repeated on every pass, so copiers that appear after a copy are also
    /// found. The loop ends only when every copier reports AlreadySet, and each pass calls
    /// CopyOtherEventLogic on all copiers. Substitutors and then CopiedPars are applied afterwards.
    /// </summary>
    void ReplaceLogics()
    {
        while (true)
        {
            var copiers = GetComponentsInChildren <MiniAnimCopier>().ToList();
            if (copiers.Count(x => !x.AlreadySet) == 0)
                break;
            foreach (var copier in copiers)
            {
                copier.CopyOtherEventLogic();
            }


        }
        var substitutors = GetComponentsInChildren<MiniAnimSubstitutor>();
        foreach (var substitutor in substitutors)
        {
            substitutor.Substitute();
        }
        var toCopier = GetComponentsInChildren<CopiedPars>();
        foreach (var copier in toCopier)
        {
            copier.Apply(this);
        }
    }

    /// <summary>
    /// Frees everything recorded for the end of the animation: creatures, effects, sounds stopped
    /// by name, and reserved target resources. Each list is cleared, so a second call finds nothing
    /// left to free; day colors and mists are then restored in end-of-animation mode and pips are
    /// restored.
    /// </summary>
    public void ClearPostAnimation(SSGAData data)
    {
        for (int iToDelete = 0; iToDelete < data.spawnedCreaturesToDeleteAtEnd.Count; iToDelete++)
        {
            var toDelete = data.spawnedCreaturesToDeleteAtEnd[iToDelete];
            toDelete.FinalDestroy();
        }
        data.spawnedCreaturesToDeleteAtEnd.Clear();

        for (int iFX = 0; iFX < data.spawnedFXsToDeleteAtEndOfAppearance.Count; iFX++)
        {
            var spawnedFX = data.spawnedFXsToDeleteAtEndOfAppearance[iFX];
            SpecialFXHandler.CleanDestroyFX(spawnedFX);
        }
        data.spawnedFXsToDeleteAtEndOfAppearance.Clear();
        for (int iSfx = 0; iSfx < data.playedSFXToStop.Count; iSfx++)
        {
            var playedSFX = data.playedSFXToStop[iSfx];
            Game.I.audioController.Stop(playedSFX.name, type: SfxType.Sfx);
        }
        data.playedSFXToStop.Clear();
        for (int iTarget = 0; iTarget < data.targetResources.Count; iTarget++)
        {
            var target = data.targetResources[iTarget];
            Game.I.itemsHandler.Resources.Free(target);
        }
        data.targetResources.Clear();
        DayColorRestoration(isAtRevert:false);
        SideMistsRestoration(isAtRevert: false);
        PipsRestoration();
    }

    
    /// <summary>
    /// Precedence: continuous timing with keepTheSameSelectionForContinuous keeps the current
    /// selection, an EventChoice parent reuses the static list, and otherwise a new list is built
    /// from the flags in order.
    /// </summary>
    void FilterSelectedCreatures(SSGAData data)
    {
        if(CurrentTiming == EventTimingType.Continuous && keepTheSameSelectionForContinuous)
        {
            return;
        }
        if (useParentSelectedCreatures)
        {
            // The same list object is shared, so later changes made through either reference
            // affect both.
            data.selectedCreatures = StartSequenceGeneralAnimation.latestSelectedCreatures;
            return;
        }
        data.selectedCreatures = new List<Creature>();
        if (this.getTheTargets)
        {
            for (int iTarget = 0; iTarget < data.currentTargets.Count; iTarget++)
            {
                // Targets that are not creatures are skipped.
                var currTarg = data.currentTargets[iTarget] as Creature;
                if (currTarg != null)
                    data.selectedCreatures.Add(currTarg);
            }
        }
        if (ObjectUtils.NotNull(spawnedCreatureDef))
        {
            spawnedCreature = Game.I.creaturesHandler.SpawnCreature(spawnedCreatureDef, SpawnPosition.LEFT, SpawnLevel.OUTSIDE, false);
            spawnedCreature.SetCanPassOnUnwalkableTerrain();
            data.selectedCreatures.Add(spawnedCreature);
        }

        if (GetBuildingDwellers)
        {
            // Requires the first current target to be a BuildingDwelling.
            data.selectedCreatures.AddRange((data.currentTargets[0] as BuildingDwelling).GetCreatures());
        }
        if (GetBuildingWorkers)
        {
            // Requires the first current target to be a Building.
            data.selectedCreatures.AddRange((data.currentTargets[0] as Building).GetWorkers());
        }
        if (GetDefenders)
        {
            // Only alive adult pips flagged IsDefender are added.
            List<Creature> pips = ListUtilities.LWhere(Game.I.pipsHandler.GetAllAliveAdultPips(), (x) => { return x.IsDefender; }).ConvertAll((x)=> {return (Creature)x; });
            data.selectedCreatures.AddRange(pips);
        }

        // getAllPips adds every workable pip; only when it is off are the pips from GetOtherPips
        // added instead.
        if (getAllPips)
        {
            data.selectedCreatures.AddRange(Game.I.pipsHandler.GetAllWorkablePips().ConvertAll((x) => { return (Creature)x; }));
        }
        else
        {
            var otherPips = GetOtherPips(data.currentTargets);
            for (int iPip = 0; iPip < otherPips.Count; iPip++)
            {
                var op = otherPips[iPip];
                data.selectedCreatures.Add(op);
            }
        }
        if (getTheElder)
            data.selectedCreatures.Add(Game.I.elder);
        // Published after each rebuilt selection so a later sequence under an EventChoice can
        // reuse it.
        latestSelectedCreatures = data.selectedCreatures;
    }

    public override IEnumerator RevertAnimation(SSGAData data)
    {
        // Each list is reached through a null check on data; effects and creatures are handled
        // under the creature-list check, and null entries are skipped.
        if (data != null && data.playedSFXToStopAtRevert != null)
        {
            for (int iSfx = 0; iSfx < data.playedSFXToStopAtRevert.Count; iSfx++)
            {
                var sfx = data.playedSFXToStopAtRevert[iSfx];
                Game.I.audioController.Stop(sfx.name, type: SfxType.Sfx);
            }
            data.playedSFXToStopAtRevert.Clear();
        }
        if (data != null && data.spawnedCreatureToDeleteAtRevert != null)
        {
            for (int iFxs = 0; iFxs < data.spawnedFXToDeleteAtRevert.Count; iFxs++)
            {
                var fx = data.spawnedFXToDeleteAtRevert[iFxs];
                if (fx != null)
                    SpecialFXHandler.CleanDestroyFX(fx);
            }
            data.spawnedFXToDeleteAtRevert.Clear();
            for (int iCrea = 0; iCrea < data.spawnedCreatureToDeleteAtRevert.Count; iCrea++)
            {
                var crea = data.spawnedCreatureToDeleteAtRevert[iCrea];
                if (crea != null)
                    crea.Disappear(false);
            }
            data.spawnedCreatureToDeleteAtRevert.Clear();
        }
        DayColorRestoration(isAtRevert:true);
        SideMistsRestoration(isAtRevert: true);
        PipsRestoration();
        yield break;
    }


    #region HELPER

    /// <summary>
    /// Returns false as soon as any selected creature is null or dead; an empty selection counts as
    /// valid.
    /// </summary>
    public bool StillHasCorrectSelections ()
    {
        for (int iSel = 0; iSel < LatestData.selectedCreatures.Count; iSel++)
        {
            var sel = LatestData.selectedCreatures[iSel];
            if (sel == null || sel.IsDead())
                return false;
        }
        return true;
    }

    /// <summary>
    /// Restores the default day colors unless a child ChangeDayColorMiniAnimation is marked
    /// forever, while keepUntilRevert minis postpone the restore to revert. With a single
    /// keepUntilRevert mini, the end of the animation keeps the colors and RevertAnimation restores
    /// them; with no minis nothing happens.
    /// </summary>
    void DayColorRestoration(bool isAtRevert)
    {
        var minis = GetComponentsInChildren<ChangeDayColorMiniAnimation>();
        if(minis.Length == 0)
        {
            return;
        }

        bool foundForever = false;
        bool foundKeepUntilRevert = false;
        for (int iMini = 0; iMini < minis.Length; iMini++)
        {
            var mini = minis[iMini];
            if (mini.forever)
                foundForever = true;
            else if (mini.keepUntilRevert)
                foundKeepUntilRevert = true;
        }
       
        if (!foundForever) {
            if(isAtRevert || !foundKeepUntilRevert)
                StartCoroutine(Game.I.dayColorHandler.RestoreDefaultColorsCO());
        }
    }

    /// <summary>
    /// Same rule as DayColorRestoration, applied to side mists, with keepForever in place of
    /// forever; the restore resets the mists controller's state.
    /// </summary>
    void SideMistsRestoration(bool isAtRevert)
    {
        var minis = GetComponentsInChildren<SideMistsMiniAnimation>();
        if (minis.Length == 0)
        {
            return;
        }

        bool foundForever = false;
        bool foundKeepUntilRevert = false;
        for (int iMini = 0; iMini < minis.Length; iMini++)
        {
            var mini = minis[iMini];
            if (mini.keepForever)
                foundForever = true;
            else if (mini.keepUntilRevert)
                foundKeepUntilRevert = true;
        }
        if (!foundForever)
        {
            if (isAtRevert || !foundKeepUntilRevert)
                Game.I.SideMistsController.ResetGameState();
        }
    }

    /// <summary>
    /// Calls RestoreAfterEvent on every pip, not only on the selected ones.
    /// </summary>
    void PipsRestoration()
    {
        var pips = Game.I.pipsHandler.GetAllPips();
        for (int iPip = 0; iPip < pips.Count; iPip++)
        {
            var pip = pips[iPip];
            pip.RestoreAfterEvent();
        }
    }
    #endregion
}

/// <summary>
/// These subclasses add nothing and behave exactly like the base sequence.
/// </summary>
public class StartSequencePipsAnimation : StartSequenceGeneralAnimation
{
}

public class StartSequenceTerrainAnimation : StartSequenceGeneralAnimation
{
}

public class StartSequenceVoidAnimation : StartSequenceGeneralAnimation
{
}
