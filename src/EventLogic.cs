/*
 * Generic event controller that picks targets of type T through its selectors, validates
 * constraints, effects and targets, then runs effects and animations as Unity coroutines.
 * ActivateSelectors rebuilds the targets list, which CheckExecution, the effect coroutines, the
 * animations and the FX methods all read. StartAppearanceAnimationCO or
 * ContinuousEachTurnAnimationCO sets CurrentTiming, and that value decides which effects
 * InternalExecutionCO and the per-target variant actually perform. InternalAnimationCO pauses
 * creatures, plays the animations, runs the data-driven effect at appearance, makes the village
 * react, waits, then unpauses everyone and resets the camera. EndExecutionCO and EndAnimationCO
 * undo appearance effects and animations, reusing the same targets and ssgaData.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// It controls the flow of events. From the initialization to the
/// parenting so that they can move along with animations. EventLogics
/// hold references to effects, constraints and selector. All of those
/// are independent components to be combined freely to craft an event.
/// </summary>
public class EventLogic<T,S,E,A> : EventLogic
	where T : GameWorldElement, IGameplayElement
	where S : EventSelector<T>
	where E : EventEffect<T>
	where A : EventAnimation<T>
{
	
	/// <summary>
	/// Written only by StartAppearanceAnimationCO and ContinuousEachTurnAnimationCO; effect
	/// execution compares against it, and every animation is given a copy before it plays.
	/// </summary>
	EventTimingType CurrentTiming;
	/// <summary>
	/// Null until ActivateSelectors runs; GameElements, TargetsAreAllValid, ShowFXOnAllTargets and
	/// PerformEffect read Count directly, so selection must come first.
	/// </summary>
	protected List<T> targets;
	/// <summary>
	/// When true, continuous executions skip reselection and keep the targets found by the previous
	/// selection.
	/// </summary>
	public bool keepSameTargetsEachContinuousExecution = false;
	/// <summary>
	/// Created on first use in TriggerEventAnimationsCO; its currentTargets is replaced for every
	/// animation, and EndAnimationCO passes the same object to RevertAnimation.
	/// </summary>
	public SSGAData ssgaData;


	public List<T> Targets
	{
		get
		{
			return targets;
		}
	}

	/// <summary>
	/// Yields the targets lazily in list order, reading targets.Count when enumeration starts.
	/// </summary>
	public override IEnumerable<IGameplayElement> GameElements
	{
		get
		{
			for (int iTarget = 0; iTarget < targets.Count; iTarget++)
			{
				T target = targets[iTarget];
				yield return target;
			}
		}
	}


	/// <summary>
	/// Logs an error and returns 0 when the list has no elements, which can happen if selection has
	/// not run, for example after a load.
	/// </summary>
	public override int TargetsCount
	{
		get
		{
			if (!targets.HasElements())
			{
				Debug.LogError("No targets found, but we require targets. Maybe not set after a load?");
				return 0;
			}

			return targets.Count;
		}
	}

	/// <summary>
	/// Only the first selector is consulted; with no selectors the text is empty.
	/// </summary>
	public override string SelectionNumberText
	{
		get
		{
			if (!selectors.HasElements())
				return "";

			return selectors[0].NumberText;
		}
	}

	/// <summary>
	/// Like SelectionNumberText, this reads only the first selector and falls back to a default
	/// SelectionResult.
	/// </summary>
	public override SelectionResult PotentialSelectionResult
	{
		get
		{
			if (!selectors.HasElements())
				return new SelectionResult();

			return selectors[0].PotentialSelectionResult;
		}
	}

	#region Set Next Changes

	/// <summary>
	/// Passes the list through each effect's FilterTargets in effect order, each working on the
	/// previous output, then for creature targets drops creatures that cannot take the event's tag
	/// or connection assignments. The removals act in place on whatever list the last filter
	/// returned.
	/// </summary>
	public List<T> FilterTargetsOnEffects(List<T> _targets)
	{
		for (int iEffect = 0; iEffect < effects.Length; iEffect++)
		{
			var effect = effects[iEffect];

			// Effects not typed for T leave the list untouched.
			if (effect is EventEffect<T>)
				_targets = (effect as EventEffect<T>).FilterTargets(_targets);
		}

		// Only the first element is tested; when it is a Creature, every element is treated as
		// one.
		if (_targets.HasElements() && _targets[0] is Creature)
		{
			if (eventDefinition.TagAssignments.HasElements())
			{
				for (int iTgDef = 0; iTgDef < eventDefinition.TagAssignments.Length; iTgDef++)
				{
					// REMOVE CREATURE (FROM THE PRESELECTION, AFFECTS THE chosen*`s.Count!!! FFS!) GIVEN CONDITIONS

					TagAssignment tagDef = eventDefinition.TagAssignments[iTgDef];
					
					_targets.RemoveWhere(t =>
					{
						var creature = t as Creature;

						// Three tags is the limit: a creature already holding 3 is dropped for
						// every assignment, since it has no free slot.
						if (creature.NTags >= 3)
							return true; // NO MORE FREE TAGS...

						if (creature.HasTag(tagDef.Trait))
							return true;

						// For label traits the creature is also dropped if it already has the
						// trait from the label's own tag assignment.
						var labelTraitDef = tagDef.Trait as LabelTraitDefinition;
						if (labelTraitDef != null && creature.HasTag(labelTraitDef.LabelDef.TagAssignment.Trait))
							return true;

						return false;
					});
				}
			}
			if (eventDefinition.ConnectionAssignments.HasElements())
			{
				for (int iTgDef = 0; iTgDef < eventDefinition.ConnectionAssignments.Length; iTgDef++)
				{
					// REMOVE CREATURE (FROM THE PRESELECTION, AFFECTS THE chosen*`s.Count!!! FFS!) GIVEN CONDITIONS

					LabelDefinition labelDef = eventDefinition.ConnectionAssignments[iTgDef];

					// A null entry is logged and skipped, and the other assignments are still
					// applied.
					if (labelDef == null)
					{
						Cat.Debug.LogError("NULL label def for event " + eventDefinition.name);
						continue;
					}

					_targets.RemoveWhere(t =>
					{
						var creature = t as Creature;

						// Same three-slot limit, counted on tag links instead of tags.
						if (creature.CurrentTagLinks.Length >= 3)
							return true; // NO MORE FREE TAGS...

						// A creature already linked to this label's ID is dropped, so it cannot
						// receive the link twice.
						if (creature.HasTagLink(labelDef.ID))
							return true;

						return false;
					});
				}
			}
		}

		return _targets;
	}
	#endregion

	/// <summary>
	/// Checks run in order: constraints, effects, then targets, and the first failure sets
	/// checkError and returns false. With estimateSelectors the selectors are asked whether a
	/// selection is possible; otherwise the already selected targets are inspected.
	/// </summary>
	protected override bool CheckExecution(out string checkError, bool continuousState, bool estimateSelectors = false)
	{
		string errorStr;
		if (!ConstraintsAreAllValid(out errorStr, continuousState))
		{
			checkError = "Constraints are invalid: " + errorStr;
			return false;
		}

		if (!EffectsAreAllValid(out errorStr))
		{
			checkError = "Effects are invalid: " + errorStr;
			return false;
		}

		// Target checks happen only when the selectors' MinTargetsConstraint values add up to
		// nonzero; with values 0 and 0, or no selectors at all, the event passes without targets.
		if (selectors.Sum(x => x.MinTargetsConstraint) != 0
			&& selectors.Length > 0)
		{
			if (estimateSelectors)
			{
				for (int iSel = 0; iSel < selectors.Length; iSel++)
				{
					if (!selectors[iSel].CheckSelectionAvailable())
					{
						checkError = "NO SELECTION (estimated with CheckSelectionAvailable)";
						return false;
					}
				}
			}
			else
			{
				if (targets == null)
				{
					checkError = "Targets are null";
					return false;
				}

				if (targets.Count == 0)
				{
					checkError = "Zero targets found";
					return false;
				}
				if (!TargetsAreAllValid())
				{
					checkError = "Targets are invalid";
					return false;
				}
			}
		}

		checkError = "";
		return true;
	}

	/// <summary>
	/// True as soon as one effect runs each turn; ContinuousEachTurnAnimationCO stops early when
	/// this is false.
	/// </summary>
	public override bool HasContinuousExecutionEvents()
	{
		for (int i=0; i < effects.Length; ++i)
		{
			if (effects[i].ShouldExecuteAtEachTurn())
				return true;
		}
		return false;
	}

	/// <summary>
	/// Only a null entry fails this check; an empty list counts as valid, which is why
	/// CheckExecution tests Count first.
	/// </summary>
	public bool TargetsAreAllValid()
	{
		bool targetsAreValid = true;
		for (int iTarg = 0; iTarg < targets.Count; iTarg++)
		{
			if (targets[iTarg] == null)
			{
				targetsAreValid = false;
				break;
			}
		}

		return targetsAreValid;
	}



	/// <summary>
	/// Checks the event's own effects and, for choice events, the effects on every EventChoice
	/// child, inactive ones included. It stops at the first failure, and errorStr keeps that
	/// effect's message.
	/// </summary>
	bool EffectsAreAllValid(out string errorStr)
	{
		errorStr = "";

		bool effectsAreValid = true;
		for (int iEffect = 0; iEffect < effects.Length; iEffect++)
		{
			if (!effects[iEffect].Check(out errorStr))
			{
				effectsAreValid = false;
				break;
			}
		}


		if (effectsAreValid && eventDefinition.IsChoice())
		{
			var choices = gameObject.GetComponentsInChildren<EventChoice>(true);

			foreach (var choice in choices)
			{
				// This local array hides the effects field for the rest of the loop body.
				var effects = choice.GetComponents<EventEffect>();

				foreach (var effect in effects)
				{
					if (!effect.Check(out errorStr))
					{
						effectsAreValid = false;
						break;
					}
				}

				if (!effectsAreValid)
				{
					break;
				}
			}
		}

		return effectsAreValid;
	}

	/// <summary>
	/// TConfig.I.ignoreEventConstraints bypasses every check. On failure errorStr is replaced by
	/// the constraint's type name, so the message from CheckValidity is lost.
	/// </summary>
	public bool ConstraintsAreAllValid(out string errorStr, bool continuousState)
	{
		errorStr = "";

		if (TConfig.I.ignoreEventConstraints)
			return true;

		bool constraintsAreValid = true;
		for (int iConstr = 0; iConstr < constraints.Length; iConstr++)
		{
			var constraint = constraints[iConstr];

			if (!constraint.CheckValidity(continuousState, out errorStr))
			{
				errorStr = constraint.GetType().Name;
				constraintsAreValid = false;
				break;
			}
		}

		return constraintsAreValid;
	}


	/// <summary>
	/// Weather events never qualify. Other events qualify when at least one effect is not Mystery,
	/// so an event whose effects are all Mystery, or that has none, returns false.
	/// </summary>
	public override bool CanLimitChainDepth
	{
		get
		{
			if (eventDefinition.IsWeather())
				return false;

            if (effects.Any(effect => effect.EffectType != EffectType.Mystery))
                return true;

			return false;
		}
	}

	#region Execution Control Methods

	public override void PrepareExecution()
	{
	}

	/// <summary>
	/// Builds a new list on every call and appends each selector's results in selector order;
	/// targets found by two selectors appear twice.
	/// </summary>
	protected override void ActivateSelectors(bool continuousState, bool checkOnly)
	{
		if (continuousState && keepSameTargetsEachContinuousExecution)
		{
			return;
		}

		targets = new List<T>();

		for (int iSel = 0; iSel < selectors.Length; iSel++)
		{
			var selector = selectors[iSel] as S;
			List<T> targetsFound = selector.Select(checkOnly);
			targets.AddRange(targetsFound);
		}
	}

	/// <summary>
	/// Optional effects are skipped unless GConfig allows them. DataDrivenEventEffect is always
	/// skipped here because InternalAnimationCO runs it on its own at appearance.
	/// </summary>
	public IEnumerable<EventEffect> OrderedEffects
	{
		get
		{
			for (int iEffect = 0; iEffect < effects.Length; iEffect++)
			{
				var effect = effects[iEffect];
				if (effect.IsOptional && !GConfig.I.ConsiderOptionalScaleChanges)
					continue;

				if (effect is DataDrivenEventEffect)
					continue;

				yield return effect;
			}
		}
	}

	/// <summary>
	/// EffectType.NONE means every effect type runs; any other value limits execution to effects of
	/// that type.
	/// </summary>
	public override IEnumerator InternalExecutionCO(EffectType onlyForEffect)
	{
		foreach (var effect in OrderedEffects)
		{
			if (onlyForEffect == EffectType.NONE || effect.EffectType == onlyForEffect)
				yield return InternalExecuteCO(effect);
		}
	}

	/// <summary>
	/// An effect runs only when its timing flag matches CurrentTiming; because of the else-if, an
	/// effect flagged for both runs at most once per call.
	/// </summary>
	IEnumerator InternalExecuteCO(EventEffect effect)
	{
		if (effect.ShouldExecuteAtAppearance() && CurrentTiming == EventTimingType.Appearance)
			yield return PerformEffect(effect);
		else if (effect.ShouldExecuteAtEachTurn() && CurrentTiming == EventTimingType.Continuous)
			yield return PerformEffect(effect);
	}

	/// <summary>
	/// Same timing rules as InternalExecuteCO, but each effect is given just this target through
	/// PerformEffect's single-target path.
	/// </summary>
	public IEnumerator InternalExecutionPerTargetCO(T target, EffectType onlyForEffect)
	{
		foreach (var effect in OrderedEffects)
		{
			if (onlyForEffect != EffectType.NONE && effect.EffectType != onlyForEffect)
				continue;

			if (effect.ShouldExecuteAtAppearance() && CurrentTiming == EventTimingType.Appearance)
				yield return PerformEffect(effect, true, target);
			else if (effect.ShouldExecuteAtEachTurn() && CurrentTiming == EventTimingType.Continuous)
				yield return PerformEffect(effect, true, target);
		}
	}

	public IEnumerator InternalExecutionPerTargetCO(T target)
    {
        yield return InternalExecutionPerTargetCO(target, EffectType.NONE);
    }

	/// <summary>
	/// Appearance-timed effects are reverted only for continuous events; this reads effect.Timing,
	/// not the ShouldExecute flags.
	/// </summary>
	public override IEnumerator EndExecutionCO()
	{
		foreach (var effect in OrderedEffects)
		{
			if (effect.Timing == EventTimingType.Appearance
				&& Continuous)
				yield return RevertEffectCO(effect);
		}
	}
	#endregion

	/// <summary>
	/// Runs the extra effects in array order with no timing check, filtered only by onlyForEffect.
	/// </summary>
	public override IEnumerator PerformAdditionalEffects(EventEffect[] newEffects, EffectType onlyForEffect = EffectType.NONE)
	{
		for (int iEffect = 0; iEffect < newEffects.Length; iEffect++)
		{
			var effect = newEffects[iEffect];
			if (onlyForEffect != EffectType.NONE 
				&& effect.EffectType != onlyForEffect)
				continue;


			yield return PerformEffect(effect);
		}
	}



	#region Animation Control Methods
	/// <summary>
	/// CurrentTiming is set before anything plays, so both the animations and the effect coroutines
	/// see Appearance.
	/// </summary>
	public override IEnumerator StartAppearanceAnimationCO(bool skipAnimations)
	{
		CurrentTiming = EventTimingType.Appearance;

		yield return InternalAnimationCO(skipAnimations);
	}

	/// <summary>
	/// Non-continuous events, and events with no per-turn effect, end at once and leave
	/// CurrentTiming unchanged.
	/// </summary>
	public override IEnumerator ContinuousEachTurnAnimationCO()
	{
		if (!Continuous)
			yield break;

		if (!HasContinuousExecutionEvents())
			yield break;

		CurrentTiming = EventTimingType.Continuous;

		yield return InternalAnimationCO();
	}

	/// <summary>
	/// Order: anticipation wait, optional pause of all creatures, event animations, wait for
	/// parallel floatings, a 0.1 s pause, the data-driven effect at appearance, the village
	/// reaction, the realization waits, then unpausing and the camera reset.
	/// </summary>
	IEnumerator InternalAnimationCO(bool skipAnimations = false)
	{
		// The snapshot taken here is the list unpaused at the end; entries destroyed in between
		// fail the null check there and are skipped.
		var allCreatures = Game.I.creaturesHandler.GetAllAliveCreatures();

		// Only an empty list clears hasTargets; a null list leaves it unchanged, and nothing here
		// sets it back to true.
		if (targets != null
			&& targets.Count == 0)
		{
			hasTargets = false;
		}

		if (DConfig.I.eventLogicVerbose)
			Debug.Log("EL: Anticipate");

		if(!skipAnimations && !TConfig.I.SuperFastPassTurn_PrepareAnims)
			yield return new WaitForSeconds(FlowConfig.I.globalAnticipationTime);

		var pauseEveryone = FlowConfig.I.PauseEveryoneWhenEventComes;
		if (pauseEveryone)
		{
			for (int iCrea = 0; iCrea < allCreatures.Count; iCrea++)
			{
				allCreatures[iCrea].StopSpeaking();
				allCreatures[iCrea].PauseAllLogic(); // AVOID MOVEINTOHOUSE OR THEIR WALK LOGIC, IT CREATES PROBLEMS !!!!!!!!!!!!!!!!
			}
		}
		

		if(DConfig.I.eventLogicVerbose)
			Debug.Log("EL: Global Event Animations PRE (and MINIS)");
		// EVENT INTERNAL ANIMATIONS
		yield return TriggerEventAnimationsCO(false, skipAnimations);

		while (Game.I.floatingManager.IsSendingParallels) yield return null;

		yield return new WaitForSeconds(.1f);


		if (CurrentTiming == EventTimingType.Appearance)
		{
            // Runs the data-driven effect that OrderedEffects leaves out, once, at appearance
            // only.
            var ddEffect = GetComponent<DataDrivenEventEffect>();

			yield return ddEffect.PerformN(null);
		}


		//
		// Scare Villagers
		//
		if (CurrentTiming == EventTimingType.Appearance
			&& !eventDefinition.isInternal
			&& !eventDefinition.IsMinor)
		{
			// Any outcome other than Negative or Positive leaves the village alone.
			switch (EventOutcome)
			{
				case EventOutcome.Negative:
					Game.I.WholeVillage_Scared();
					break;
				case EventOutcome.Positive:
					Game.I.WholeVillage_Dance();
					break;
			}
		}



		//
		// realization time after anims
		//
		if (!hasTargets)
		{
			if (DConfig.I.eventLogicVerbose)
				Debug.Log("EL: noTargetsRealizationTime");

			if (!skipAnimations && !TConfig.I.SuperFastPassTurn_RemoveWaits)
				yield return new WaitForSeconds(FlowConfig.I.noTargetsRealizationTime);
		}

		//
		// INTERNAL AND GLOBALS ARE DONE, LET THE GLOBALREALIZATIONTIME BE SHORT
		//
		if (DConfig.I.eventLogicVerbose)
			Debug.Log("EL: globalRealizationTime");

		if (!skipAnimations && !TConfig.I.SuperFastPassTurn_RemoveWaits)
			yield return new WaitForSeconds(FlowConfig.I.globalRealizationTime);


		// Every creature in the snapshot is unpaused even when pauseEveryone was off, and
		// StayOutside(true) from PrepareAnimation overrides is cleared here.
		for(int iCrea = 0; iCrea <allCreatures.Count; iCrea++)
		{
			if (allCreatures[iCrea] != null)
			{
				allCreatures[iCrea].UnpauseAllLogic();
				allCreatures[iCrea].StayOutside(false);
			}
		}

		// Internal events leave the camera where it is.
		if (!eventDefinition.isInternal)
		{
			yield return CameraZoomer.I.ResetZoomCO();
			if (Game.I.GameIsStarted())
			{
				if (!Game.I.cameraIntroController.IsInGamePhase)
					Game.I.cameraIntroController.MoveToPhase(CameraIntroController.IntroPhase.LEVEL, false);
				else
					CameraMover.Instance.GoToZeroPos(-1f);
			}
		}

	}

	/// <summary>
	/// Checked in priority order: lucky is positive, apocalypse negative, and a choice takes the
	/// outcome of the first PoseChoiceEventEffect child's chosen choice; anything else counts as
	/// negative.
	/// </summary>
	public EventOutcome EventOutcome
	{
		get
		{
			if (eventDefinition.IsLucky())
				return EventOutcome.Positive;
			else if (eventDefinition.IsApocalypse())
				return EventOutcome.Negative;
			else if (eventDefinition.IsChoice())
				return GetComponentInChildren<PoseChoiceEventEffect>().chosenChoice.outcome;

			return EventOutcome.Negative;
		}
	}

	public override IEnumerator LoadEventAnimationsCO()
	{
		yield return TriggerEventAnimationsCO(true);
	}

	/// <summary>
	/// For each animation in turn, builds a fresh target list without null entries, stores it in
	/// the shared ssgaData, and waits for that animation before starting the next.
	/// </summary>
	IEnumerator TriggerEventAnimationsCO(bool loading, bool skipAnimations = false)
	{
		// Lancia le animazioni del caso con gli eventuali target.
		for (int iAnim = 0; iAnim < animations.Length; iAnim++)
		{
			var animation = animations[iAnim];

			animation.IsLoading = loading;
			animation.CurrentTiming = CurrentTiming;

			var targetsList = new List<GameWorldElement>();

			if (targets.HasElements())
			{
				for (int iTarget = 0; iTarget < targets.Count; iTarget++)
				{
					var target = targets[iTarget];
					if (target == null)
					{
						Debug.LogError("We got a NULL target. WRONG! Skipping it.");
						continue;
					}
					targetsList.Add(target);
				}
			}

			if (ssgaData == null)
			{
				ssgaData = new SSGAData();
			}

            ssgaData.currentTargets = targetsList;

			yield return animation.AnimateAllGeneralCO(ssgaData, false, skipAnimations);
		}
	}

	/// <summary>
	/// Reverts the animations in array order using the ssgaData from the last trigger, then runs
	/// the base end animation.
	/// </summary>
	public override IEnumerator EndAnimationCO()
	{
		for (int iAnim = 0; iAnim < animations.Length; iAnim++)
		{
			var animation = animations[iAnim];
			
			yield return animation.RevertAnimation(ssgaData);
		}

		yield return base.EndAnimationCO();
	}
	#endregion

	/// <summary>
	/// Effects that require a player action always get the whole target list, even on a
	/// single-target call. A GameElementEventEffect gets a copy of the targets as
	/// List&lt;GameElement&gt;. Afterwards, if any selector has select_all, every pip and building
	/// checks its reaction to the event.
	/// </summary>
	IEnumerator PerformEffect(EventEffect effect,
		bool singleTarget = false,
		T chosenTarget = null)
	{
		// PRE WORLD CHANGE
		if (effect.RequiresPlayerAction)
		{
			if (effect is VoidEventEffect)
				yield return (effect as VoidEventEffect).PerformN(null);
			else
				yield return (effect as EventEffect<T>).PerformN(targets);
		}
		// PERFORM CHANGE
		else
		{
			if (effect is VoidEventEffect)
				yield return (effect as VoidEventEffect).PerformN(null);
			else if (effect is GameElementEventEffect)
			{
				if (singleTarget)
				{
					yield return (effect as GameElementEventEffect).PerformSingle(chosenTarget);
				}
				else
				{
					var actualTargets = new List<GameElement>();

					for (int iTarget = 0; iTarget < targets.Count; iTarget++)
					{
						T target = targets[iTarget];
						actualTargets.Add(target);
					}

					yield return (effect as GameElementEventEffect).PerformN(actualTargets);
					
				}
			}
			else
			{
				if (singleTarget)
					yield return (effect as EventEffect<T>).PerformSingle(chosenTarget);
				else
					yield return (effect as EventEffect<T>).PerformN(targets);
			}
		}



		// Make all pips react to events
		if (selectors.Any(sel => sel.select_all)) 
		{
			List<Pipo> allPips = Game.I.pipsHandler.GetAllPips();
			for (int iPipo = 0; iPipo < allPips.Count; iPipo++)
			{
				allPips[iPipo].CheckEventReaction(eventDefinition);
			}

			List<Building> allBuildings = Game.I.buildingsHandler.AllBuildings();
			for (int iBuil = 0; iBuil < allBuildings.Count; iBuil++)
			{
				allBuildings[iBuil].CheckEventReaction(eventDefinition);
			}
		}
	}

	/// <summary>
	/// Void effects are reverted at once and E effects get the current targets; any other effect is
	/// not reverted. One frame is always yielded.
	/// </summary>
	private IEnumerator RevertEffectCO(EventEffect effect)
	{
		if (effect is VoidEventEffect)
			(effect as VoidEventEffect).RevertVoid();
		else if (effect is E)
			(effect as E).Revert(targets);

		yield return null;
	}

	/// <summary>
	/// Global FX are moved to the first selector's global FX position, or to the world origin when
	/// there are no selectors.
	/// </summary>
	public override void ShowGlobalFX()
	{
		ShowAnimationFX(null, "");

		// ESTRAZIONE DI POSIZIONE FX GLOBALE

		if (appearanceAnimationFxGo != null)
			DetermineGlobalFxPosition(appearanceAnimationFxGo);

		if (continuousAnimationFxGo != null)
			DetermineGlobalFxPosition(continuousAnimationFxGo);
	}

	protected void DetermineGlobalFxPosition(GameObject go)
	{
		Vector3 pos = Vector3.zero;
		if (selectors.Length > 0)
		{
			pos = selectors[0].GetGlobalFxPosition();
		}

		go.transform.position = pos;
	}

	public override void ShowFXOnAllTargets()
	{
		for (int iTarget = 0; iTarget < targets.Count; iTarget++)
		{
			T target = targets[iTarget];
			ShowAnimationFX(target, "");
		}
	}

	/// <summary>
	/// Starts true; only InternalAnimationCO clears it, when selection finds nothing, which adds
	/// the no-target realization wait.
	/// </summary>
	bool hasTargets = true;


}
