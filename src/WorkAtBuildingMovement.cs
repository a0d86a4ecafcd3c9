/*
 * Plays a worker's visible work routine at its working building as a coroutine driven by a shared
 * Phase value. IN_PlayCO chooses a routine from the building's state and work positioning. Each
 * routine loops while Phase is Continue, chaining helpers that walk, work, and hold or carry
 * resources. Outside callers advance Phase through TriggerFirstAction, TriggerContinue and
 * SwitchAndWaitForEnd, and each of these yields until the routine catches up. waitInterrupt, set
 * by those triggers, makes the loops skip their remaining steps and yield a frame instead. Cleanup
 * removes the speech, carried resources and building entry the routines leave behind.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class WorkAtBuildingMovement : MovementBehaviour {
    /// <summary>
    /// Read by the play coroutine and the trigger methods alike; SetPhase ignores any value lower
    /// than the current one.
    /// </summary>
    public WorkAtBuildingPhase Phase;

    /// <summary>
    /// Work cannot be cut short by talking or by moving, and it starts on the Work animation at
    /// walking speed.
    /// </summary>
    public override void LoadDefaults() {
        canInterruptTalk = false;
        canInterruptMove = false;
        animChoice = AnimChoice.Work;
        speedChoice = PipSpeedChoice.Walk;
    }

    /// <summary>
    /// Removes what the routines can leave on the worker: a speech balloon from WorkABitCO,
    /// resources from HoldResource, and being inside a building from WorkInOutFlowCO.
    /// </summary>
    protected override void Cleanup() {
        creature.StopSpeaking();
        creature.ClearTransportedResources();
        creature.ExitBuilding();
    }

    /// <summary>
    /// Phase only moves forward in enum order: at Continue, SetPhase(FirstAction) is ignored while
    /// SetPhase(End) applies. The play coroutine and the outside triggers can therefore call it in
    /// any order without undoing each other's progress.
    /// </summary>
    public void SetPhase(WorkAtBuildingPhase phase) {
        if(phase < Phase) {
            return;
        }

        Phase = phase;
    }

    protected override IEnumerator IN_PlayCO() {
        // Cleared first so a new play does not skip work steps because of an earlier trigger.
        waitInterrupt = false;
        SetPhase(WorkAtBuildingPhase.Start);

        creature.ExitBuilding();

        creature.TestSpeakShortRandom();

        Worker pip = creature as Worker;
        Building workingBuilding = pip.WorkingBuilding;
        var def = workingBuilding.definition;

        // An unbuilt building, or a worker whose workAction is not Use, gets wandering between the
        // global wipWorkOffsets instead of the definition's work positioning.
        if(!workingBuilding.IsBuilt || pip.workAction != WorkAction.Use) {
            yield return WorkAtWIPOffsets();
        } else {

            // For a building with a machine, the worker drives the building's input creature and
            // sits on it while the chosen routine plays.
            if(workingBuilding.HasMachine()) {
                var inputCreature = workingBuilding.InputCreature;
                pip.SetDriving(inputCreature);
                pip.SetRidingOn(inputCreature, -1, Creature.RidingType.Sitting);
            }
            

            switch(def.workPositioning) {
                case BuildingDefinition.WorkPositioning.AtTerrain: {
                    yield return WorkAtTerrainCO();
                    break;
                }
                case BuildingDefinition.WorkPositioning.Hunting: {
                    yield return WorkHuntingCO();
                    break;
                }
                case BuildingDefinition.WorkPositioning.InOutFlow: {
                    yield return WorkInOutFlowCO();
                    break;
                }
                case BuildingDefinition.WorkPositioning.Inside: {
                    yield return WorkInsideCO();
                    break;
                }
                case BuildingDefinition.WorkPositioning.Herding: {
                    yield return WorkHerdingCO();
                    break;
                }

                // A positioning value with no case here throws, which ends this coroutine.
                default: {
                    throw new ArgumentOutOfRangeException();
                }
            }
        }

        // Set here as well because WorkInOutFlowCO, WorkInsideCO and WorkHerdingCO never set
        // Completed themselves, and SwitchAndWaitForEnd waits for it.
        SetPhase(WorkAtBuildingPhase.Completed);

        // Keeps the coroutine alive after Completed instead of letting it finish.
        yield return In_WaitForeverCO();
    }

    /// <summary>
    /// Moves to FirstAction and sets waitInterrupt so running loops skip their remaining steps. It
    /// then yields each frame until the routine raises Phase to Continue or beyond, as
    /// WorkHuntingCO does after its hit.
    /// </summary>
    public IEnumerator TriggerFirstAction() {
        SetPhase(WorkAtBuildingPhase.FirstAction);
        waitInterrupt = true;
        while(Phase < WorkAtBuildingPhase.Continue) {
            // Unity's overloaded equality treats a destroyed component as null, so the wait stops
            // if this behaviour was destroyed while waiting.
            if(this == null) {
                Debug.LogError("This WorkAtBuildingMovement was actually destroyed and a new one is around. Skip.");
                yield break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Phase is at least Continue after the SetPhase call, so the wait below ends on its first
    /// check. waitInterrupt is only set under FastPassTurn_Animations; otherwise the loops keep
    /// playing full steps.
    /// </summary>
    public IEnumerator TriggerContinue() {
        SetPhase(WorkAtBuildingPhase.Continue);
        if(TConfig.I.FastPassTurn_Animations) {
            waitInterrupt = true;
        }
        
        while(Phase < WorkAtBuildingPhase.Continue) {
            if(this == null) {
                Debug.LogError("This WorkAtBuildingMovement was actually destroyed and a new one is around. Skip.");
                yield break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// End stops every loop that runs while Phase is Continue. This then waits for the routine or
    /// IN_PlayCO to set Completed, and with FastPassTurn_Animations, waitInterrupt also cuts the
    /// current cycle short.
    /// </summary>
    public IEnumerator SwitchAndWaitForEnd() {
        SetPhase(WorkAtBuildingPhase.End);
        if(TConfig.I.FastPassTurn_Animations) {
            waitInterrupt = true;
        }
        while(Phase < WorkAtBuildingPhase.Completed) {
            if(this == null) {
                Debug.LogError("This WorkAtBuildingMovement was actually destroyed and a new one is around. Skip.");
                yield break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// We show the Pips working on a terrain
    /// </summary>
    IEnumerator WorkAtTerrainCO() {
        Worker pip = creature as Worker;
        Building workingBuilding = pip.WorkingBuilding;
        pip.SetAnimation(AnimChoice.Walk, loop: false);

                
        // looking for a close by terrain to work with
        var closebyTerrain = GetClosebyTerrain(workingBuilding);

        SetPhase(WorkAtBuildingPhase.Continue);

        // Each cycle travels to the terrain edge, works 3 seconds, picks up the output, and
        // carries it back. Every step checks waitInterrupt, and when it is set the final frame
        // yield keeps the loop from spinning without yielding.
        while(Phase == WorkAtBuildingPhase.Continue) {
            // Enter the Terrain
            if(closebyTerrain != null) {
                yield return IN_TravelToTerrainEdgeCO(workingBuilding.transform.position, closebyTerrain);
            } else {
                // With no terrain found, the worker skips the trip but still works and carries
                // from where it stands.
                Debug.LogError("Cannot find terrain for work! Stop moving instead!");
            }
            
            // work for a bit
            if(!waitInterrupt) {
                yield return WorkABitCO(pip, 3f);
            }

            // pick up the resource
            if(!waitInterrupt) {
                yield return HoldResourceCO(pip, resType: OutResType(workingBuilding));
            }

            // return to building
            if(!waitInterrupt) {
                yield return GetToBuildingWithResourceCO(pip, workingBuilding, resType: OutResType(workingBuilding));            
            }
            
            if(waitInterrupt) {
                yield return null;
            }
        }

        // After the loop ends, one last pickup and delivery plays unless FastPassTurn_Animations
        // is on.
        if(!TConfig.I.FastPassTurn_Animations) {
            yield return HoldResourceCO(pip, resType: OutResType(workingBuilding));
        }
        
        if(!TConfig.I.FastPassTurn_Animations) {
            yield return GetToBuildingWithResourceCO(pip, workingBuilding, resType: OutResType(workingBuilding));            
        }

        SetPhase(WorkAtBuildingPhase.Completed);
    }

    /// <summary>
    /// Read through the building on every access, so it always reflects the building's current
    /// input creature rather than a stored one.
    /// </summary>
    Creature huntedCreature {
        get {
            var pip = creature as Worker;
            var building = pip.WorkingBuilding;
            return building.InputCreature;
        }
    }

    /// <summary>
    /// We hunt for things! like hunters
    /// </summary>
    IEnumerator WorkHuntingCO() {
        Worker pip = creature as Worker;
        Building workingBuilding = pip.WorkingBuilding;
        pip.SetAnimation(AnimChoice.Walk, loop: false);

        // A Pipo as prey is logged together with every creature sharing its UID; the routine then
        // returns and IN_PlayCO marks Completed.
        if(huntedCreature is Pipo) {
            Cat.Debug.LogError($"PIP {huntedCreature.name} (UID {huntedCreature.UID} being hunted! Wrong!", huntedCreature);
            var pipsWithSameUID = Game.I.creaturesHandler.GetAllCreatures().LWhere(x => x.UID == this.huntedCreature.UID);
            Cat.Debug.LogError($"Creatures with same UID: " + pipsWithSameUID.ToJoinedString());
            Cat.Debug.LogError($"Happening at working building {pip.WorkingBuilding.name} by pip {pip.name}", pip.WorkingBuilding.gameObject);
            yield break;
        }

        // The prey is checked for null again after the trip and after working, since the
        // building's input creature is re-read each time.
        if(huntedCreature == null) {
            Cat.Debug.LogError($"STEP 1: No creature being hunted by {creature.name}! Wrong!", this.gameObject);
            SetPhase(WorkAtBuildingPhase.Completed);
            yield break;
        }

        // Enter the Terrain of the creature
        if(workingBuilding != null && workingBuilding.definition.IsHuntingBuilding) {
            var terrain = huntedCreature.CurrentHomeTerrain;
            if(terrain != null) {
                yield return IN_TravelToTerrainEdgeCO(workingBuilding.transform.position, terrain);
                pip.SetAnimation(AnimChoice.Sit, loop: false);
            }
        }

        if(huntedCreature == null) {
            Cat.Debug.LogError($"STEP 2: No creature being hunted by {creature.name}! Wrong!", this.gameObject);
            SetPhase(WorkAtBuildingPhase.Completed);
            yield break;
        }

        // Prey that is already dead skips both the wait for a trigger and the hit.
        if(huntedCreature != null && huntedCreature.IsDead()) {
            SetPhase(WorkAtBuildingPhase.Continue);
        }
        // Waits until an outside trigger moves Phase past Start.
        while(Phase == WorkAtBuildingPhase.Start) {
            yield return null;
        }

        // Approaches until within 10 pixels of the prey, converted to world units.
        yield return In_TravelTowardsTransformCO(huntedCreature.transform, ViewGrid.PixelToWorld(10));

        
        // Only a FirstAction trigger plays the hit, and the prey is killed in its callback.
        // Reaching this point at Continue or later skips the hit.
        if(Phase == WorkAtBuildingPhase.FirstAction) {
            yield return AnimUtils.Hit(pip, huntedCreature, () => {
                huntedCreature.Kill();
            });
        }

        // Works in 1-second steps until SwitchAndWaitForEnd raises Phase to End.
        SetPhase(WorkAtBuildingPhase.Continue);
        while(Phase == WorkAtBuildingPhase.Continue) {
            yield return WorkABitCO(pip, 1);
        }

        if(huntedCreature == null) {
            Cat.Debug.LogError($"STEP 3: No creature being hunted by {creature.name}! Wrong!", this.gameObject);
            SetPhase(WorkAtBuildingPhase.Completed);
            workingBuilding.ClearInputCreature();
            yield break;
        }

        // Animal disappears forever
        var myPrey = huntedCreature;
        workingBuilding.ClearInputCreature();
        myPrey.FinalDestroy();

        // Pick up a resource to deliver
        yield return HoldResourceCO(pip, OutResType(workingBuilding), 1);
        yield return GetToBuildingWithResourceCO(pip, workingBuilding, OutResType(workingBuilding));

        SetPhase(WorkAtBuildingPhase.Completed);
    }

    IEnumerator WorkAtWIPOffsets() {
        Worker pip = creature as Worker;
        var workOffsets = GConfig.I.wipWorkOffsets;

        Building workingBuilding = pip.WorkingBuilding;
        Vector2 latestWorkOffset = Vector2.zero;

        SetPhase(WorkAtBuildingPhase.Continue);
        while(Phase == WorkAtBuildingPhase.Continue) {
            // Stops early if the building no longer exists.
            if(workingBuilding.IsNull()) {
                break;
            }

            // With another offset to go to, rerolls until the pick differs from the last one so the
            // worker visibly moves; a single offset would make this loop endless.
            var workOffset = workOffsets.ChooseOne();
            if(workOffsets.Length > 1 && workOffsets.Any(o => o != latestWorkOffset)) {
                while(latestWorkOffset == workOffset) {
                    workOffset = workOffsets.ChooseOne();
                }
            }
            latestWorkOffset = workOffset;

            // Walks there at double animation speed, then works 0.5 seconds. Mathf.FloorToInt(0.5)
            // is 0, so WorkABitCO plays none of its random picks and only its final wait.
            yield return GoTowardsPointCO(pip, workingBuilding.ApplyWorkOffset(workOffset), 2f);
            yield return WorkABitCO(pip, 0.5f);
        }

        SetPhase(WorkAtBuildingPhase.Completed);
    }
    

    IEnumerator WorkInOutFlowCO() {
        Worker worker = creature as Worker;
        Building workingBuilding = worker.WorkingBuilding;
        var workingBuildingDef = workingBuilding.definition;
        // Captured once at the start, so carrying input and output only happens if the building
        // was built when the routine began.
        var isProducing = workingBuilding.IsBuilt;

        SetPhase(WorkAtBuildingPhase.Continue);
        while(Phase == WorkAtBuildingPhase.Continue) {
            // Go to the working position (ex: for factory, the door)
            if(!waitInterrupt) {
                yield return GoTowardsPointCO(worker, workingBuilding.GetWorkOffsetPos(0));
            }

            // Pick up the intake if there's one, and go to the right WorkOffsetPos
            if(!waitInterrupt) {
                // Carries the first input resource type from work offset 0 to work offset 1, then
                // clears it on arrival.
                if(isProducing && workingBuilding.RequiresInputResources()) {
                    // Pick up the first input resource
                    yield return GoToWithResourceCO(worker, workingBuilding.GetInputResource(0).type,
                        () => GoTowardsPointCO(worker, workingBuilding.GetWorkOffsetPos(1)));
                }
            }

            worker.LookTowards(workingBuilding.transform.position);
            // Buildings with worksHiddenInside take the worker in for each work step and let it
            // out after the loop.
            if(workingBuildingDef.worksHiddenInside) {
                worker.EnterBuilding(workingBuilding);
            }
            if(!waitInterrupt) {
                yield return WorkABitCO(worker, 1.5f);
            }
            if(waitInterrupt) {
                yield return null;
            }
        }

        // Pick up result
        if(!TConfig.I.FastPassTurn_Animations) {
            yield return HoldResourceCO(worker, OutResType(workingBuilding), 2);
        }
        
        if(workingBuildingDef.worksHiddenInside) {
            worker.ExitBuilding();
        }

        // Drop off to WorkOffsetPos 2
        if(isProducing && workingBuilding.HasOutputResources() && !TConfig.I.FastPassTurn_Animations) {
            yield return GoToWithResourceCO(worker, workingBuilding.GetOutputResourceType(0),
                () => GoTowardsPointCO(worker, workingBuilding.GetWorkOffsetPos(2)));
        }

    }

    IEnumerator WorkInsideCO() {
        Worker worker = creature as Worker;
        Building workingBuilding = worker.WorkingBuilding;
        // Offsets are fetched per worker from the building, not from the global WIP list.
        var workOffsets = workingBuilding.GetWorkOffsets(worker);

        Vector2 latestWorkOffset = Vector2.zero;

        // With a single offset, the worker walks there only on the first cycle and then works in
        // place. With several offsets, it walks to a different one on every cycle.
        bool reachedOnce = false;

        SetPhase(WorkAtBuildingPhase.Continue);
        while(Phase == WorkAtBuildingPhase.Continue) {
            var workOffset = workOffsets.ChooseOne();
            // Same reroll as in WorkAtWIPOffsets, so consecutive picks differ whenever the list
            // allows it.
            if(workOffsets.Length > 1 && workOffsets.Any(o => o != latestWorkOffset)) {
                while(latestWorkOffset == workOffset) {
                    workOffset = workOffsets.ChooseOne();
                }
            }
            latestWorkOffset = workOffset;

            if(!waitInterrupt) {
                if(!reachedOnce || workOffsets.Length > 1) {
                    yield return GoTowardsPointCO(worker, workingBuilding.ApplyWorkOffset(workOffset));
                }
            }
            // Faces the building's centre before each work step.
            worker.LookTowards(workingBuilding.transform.position);

            if(!waitInterrupt) {
                yield return WorkABitCO(worker, 1.5f);
            }

            reachedOnce = true;
            
            if(waitInterrupt) {
                yield return null;
            }
        }
    }

    IEnumerator WorkHerdingCO() {
        Worker worker = creature as Worker;
        Building workingBuilding = worker.WorkingBuilding;
        var workOffsets = workingBuilding.GetWorkOffsets(worker);

        // Herding needs at least two spots to move between. With fewer, it logs an error and works
        // in place in an endless loop that never sets Continue.
        if(workOffsets.Length <= 1) {
            Debug.LogError("Work offsets for building "+workingBuilding.name+" must be 2 or more!");
            while(true) {
                if(!waitInterrupt) {
                    yield return WorkABitCO(worker, 1.5f);
                }
                if(waitInterrupt) {
                    yield return null;
                }
            }
        }

        // Both start at zero, so the first pick must differ from Vector2.zero. For example,
        // offsets (0,0) and (0,1) force (0,1) first.
        Vector2 prevWorkOffset = Vector2.zero;
        Vector2 workOffset = prevWorkOffset;

        SetPhase(WorkAtBuildingPhase.Continue);

        // Fixing in the def itself! Make sure TWO ARE DIFFERENT.
        if(workOffsets.Length >= 2 && workOffsets[1] == workOffsets[0]) {
            workOffsets[1].y += 1f;
        }
        // Example: offsets (2,0),(2,0),(2,0) become (2,0),(2,1),(2,-1), which gives the reroll
        // below distinct values to choose from.
        if(workOffsets.Length >= 3 && workOffsets[2] == workOffsets[0]) {
            workOffsets[2].y -= 1f;
        }

        while(Phase == WorkAtBuildingPhase.Continue) {
            // Rerolls until the pick differs from the previous cycle's.
            while(workOffset == prevWorkOffset) {
                workOffset = workOffsets.ChooseOne();
            }
            prevWorkOffset = workOffset;

            if(workingBuilding.RequiresInputResources()) {
                // On half the cycles, the worker briefly holds an input resource for one second,
                // then drops it before walking.
                if(CRandom.I.RollCosmetic(0.5f)) {
                    var res = InResType(workingBuilding);
                    yield return HoldResourceCO(worker, resType: res, 1);
                    worker.ClearTransportedResources();
                }
            }


            if(!waitInterrupt) {
                yield return GoTowardsPointCO(worker, workingBuilding.ApplyWorkOffset(workOffset));
            }

            worker.LookTowards(workingBuilding.transform.position);

            if(!waitInterrupt) {
                yield return WorkABitCO(worker, 1.5f);
            }
            if(waitInterrupt) {
                yield return null;
            }
        }

    }

    /// <summary>
    /// Pip is picking up a resource to take from somewhere to somewhere.
    /// For now, just picking up, doing nothing with it.
    /// </summary>
    IEnumerator HoldResourceCO(Worker worker, ResourceType resType, float period = 1) {
        // WaitForSeconds runs on scaled game time, so period follows Time.timeScale.
        HoldResource(worker, resType);
        yield return new WaitForSeconds(period);
    }

    /// <summary>
    /// Returns null when there is no input; HoldResource then shows walking instead of carrying.
    /// </summary>
    ResourceType InResType(Building building) {
        if(building.RequiresInputResources()) {
            return building.GetInputResource(0).type;
        }
        return null;
    }

    /// <summary>
    /// Returns null when there is no output, with the same walking fallback in HoldResource.
    /// </summary>
    ResourceType OutResType(Building building) {
        if(building.HasOutputResources()) {
            return building.GetOutputResourceType(0);
        }
        return null;
    }

    /// <summary>
    /// Starts a non-looping walk at the given animation speed, then moves to worldPos.
    /// </summary>
    IEnumerator GoTowardsPointCO(Worker pip, Vector3 worldPos, float animSpeed = 1) {
        pip.SetAnimation(AnimChoice.Walk, loop: false);
        pip.ChangeAnimSpeed(animSpeed);
        
        yield return IN_FinalGoTowardsPointCO(worldPos, 0);
    }

    IEnumerator WorkABitCO(Worker pip, float duration = 1.5f) {
        // Speaks only once the shared work-voice cooldown has run out, and then only on a 20%
        // cosmetic roll.
        if(Game.I.audioController.WorkVoiceCooldown <= 0) {
            if(CRandom.I.RollCosmetic(0.2f)) {
                pip.StartSpeaking(new SpeakBalloonType[] { SpeakBalloonType.sing, SpeakBalloonType.babble, SpeakBalloonType.happy, SpeakBalloonType.yes});
            }
        }

        bool hasOverridenAnims = false;
        // This loop only tests whether overridenWorkAnims has any entry at all.
        foreach(var animChoice in pip.WorkingBuilding.definition.overridenWorkAnims) {
            hasOverridenAnims = true;
            break;
        }

        if(hasOverridenAnims) {
            // With overrides, one randomly chosen animation plays for the whole duration.
            pip.SetAnimation(pip.WorkingBuilding.definition.overridenWorkAnims.ChooseOne());
        } else {
            // simulation of different animation of the work
            int nInstances = Mathf.FloorToInt(duration);
            float perDuration = duration / nInstances;

            for(int instance = 0; instance < nInstances; instance++) {
                pip.SetAnimationAmong(new[] {AnimChoice.Work, AnimChoice.Idle, AnimChoice.Think, AnimChoice.Work_FrontWave});
                yield return In_WaitCO(perDuration);
            }
        }
        // This wait comes after the picks, so without overrides a duration of 1.5 takes 3 seconds
        // in all.
        yield return In_WaitCO(duration);

        // Ends any balloon started above.
        pip.StopSpeaking();
    }

    /// <summary>
    /// Carries resType while walking to the building; with waitThere, the resource stays shown once
    /// there.
    /// </summary>
    IEnumerator GetToBuildingWithResourceCO(Worker pip, Building building, ResourceType resType, bool waitThere = false) {
        yield return GoToWithResourceCO(pip, resType, () => IN_GoTowardsBuilding(building), waitThere);
    }

    /// <summary>
    /// Stops speech, then shows Transport with the resource, or plain Walk when resType is null.
    /// </summary>
    void HoldResource(Worker worker, ResourceType resType) {
        worker.StopSpeaking();
        if(resType != null) {
            worker.SetAnimation(AnimChoice.Transport);
            worker.AddTransportedResource(resType);
        } else {
            worker.SetAnimation(AnimChoice.Walk);
        }
    }

    /// <summary>
    /// Shows the resource, runs the given movement, and clears carried resources only after that
    /// movement returns. With waitThere, In_WaitForeverCO is yielded before the clear.
    /// </summary>
    IEnumerator GoToWithResourceCO(Worker worker, ResourceType resType, Func<IEnumerator> coroutine, bool waitThere = false) {
        HoldResource(worker, resType);
        yield return coroutine();
        if(waitThere) {
            yield return In_WaitForeverCO();
        }
        worker.ClearTransportedResources();
    }

    /// <summary>
    /// Gets a terrain close by the building.
    /// Preference is to return any Building Task terrain they're already working on
    /// </summary>
    ITerrainSelectable GetClosebyTerrain(Building building) {
        if(building.selectedWorkTerrain != null) {
            return building.selectedWorkTerrain;
        }

        // Neighbours are searched on the grid type of the building's affinity terrain trait.
        SelectionGridTypeEnum mapSelectionType = building.GetAffinityTerrainTrait().conditionGridType;
        var neighbours = Game.I.mapController.GetNeighboursForTraits(building.Terrain, mapSelectionType);

        ITerrainSelectable closebyTerrain = null;

        // Picks the first neighbour whose non-task building outputs the wanted resource type.
        if(building.definition.worksOnBuildingProducing != null) {
            var inputResType = building.definition.worksOnBuildingProducing;
            closebyTerrain = neighbours.FirstOrDefault(t => {
                var mapTerr = t as MapTerrain;
                if(!mapTerr.HasNonTaskBuilding()) {
                    return false;
                }
                foreach(var res in mapTerr.Building.outputResources) {
                    if(res.type == inputResType) {
                        return true;
                    }
                }

                return false;
            });
        }

        // A set worksOnTerrain or worksOnTerrainWithTrait replaces the building-based pick above,
        // even with null when no neighbour matches. worksOnTerrain takes precedence over the
        // trait.
        if(building.definition.worksOnTerrain != null) {
            closebyTerrain = neighbours.FirstOrDefault( t => t.HasDefinition(building.definition.worksOnTerrain));
        } else if(building.definition.worksOnTerrainWithTrait != null) {
            closebyTerrain = neighbours.FirstOrDefault(t => t.HasTrait(building.definition.worksOnTerrainWithTrait));
        }
        
        return closebyTerrain;
    }
}
