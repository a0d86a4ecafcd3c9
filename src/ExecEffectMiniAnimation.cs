/*
 * Runs an event's execution step as a coroutine, then applies the event definition's tag and
 * connection assignments to the creatures involved. The EventLogic is found on this object or a
 * parent, and execution goes one of three ways: choice effects through a parent
 * PoseChoiceEventEffect, per target in list order, or one call for all. Then, unless tagging is
 * ignored, tag assignments are added to workers and each connection becomes a mirrored pair of
 * TagLinks, raising the logic's AddedActionValue. Each change is followed by a
 * TAGGING_REALIZATION_TIME wait unless the fast pass-turn config removes waits.
 */
using Cat;
using Cat.Localization;
using System.Linq;
using UnityEngine.Serialization;
using static MiniAnimationSerialization;

public class ExecEffectMiniAnimation : AbstractMiniAnimation
{
	/// <summary>
	/// Seconds waited after each tag or link change so it can be seen; skipped whenever
	/// SuperFastPassTurn_RemoveWaits is set.
	/// </summary>
	public const float TAGGING_REALIZATION_TIME = 1f;

	/// <summary>
	/// With targets present, true runs execution for one target after another; it is forced false
	/// when animations are skipped.
	/// </summary>
	public bool eachTargetInSequence = true;
	/// <summary>
	/// Effect filter passed unchanged to every execution call and to the choice trigger.
	/// </summary>
	public EffectType OnlyEffect = EffectType.NONE;
	/// <summary>
	/// Set to true at runtime whenever targets has elements and never reset here, so it stays true
	/// for later runs of this component.
	/// </summary>
	public bool perTarget;
	public bool IgnoreTaggigsForThisEffect;
	[UnityEngine.HideInInspector]
	public bool areChoiceEffects;

	public override bool IsExecution
	{
		get { return true; }
	}

	protected override System.Collections.IEnumerator AnimateAllCO(System.Collections.Generic.List<Creature> creatures,
		System.Collections.Generic.List<GameWorldElement> targets, SSGAData data)
	{
		// Every later step reads this logic's eventDefinition, so the component must sit on or
		// under an EventLogic.
		EventLogic el = GetComponentInParent<EventLogic>();
		if (skipAnimations)
		{
			// This clears the serialized field itself, so later runs also use the single execution
			// call even if animations are no longer skipped.
			eachTargetInSequence = false;
		}

		if (areChoiceEffects)
		{
			var poseChoice = transform.GetComponentInParent<PoseChoiceEventEffect>();
			yield return poseChoice.TriggerChoiceEffects(OnlyEffect);
		}
		else
		{
			if (targets != null && targets.Count > 0)
			{
				perTarget = true;
			}

			if (perTarget && eachTargetInSequence)
			{
				// Each target goes to the per-target overload that matches both its runtime type
				// and the logic's type; a target with no matching pair is skipped.
				for (int iTarget = 0; iTarget < targets.Count; iTarget++)
				{
					//logic per target
					var target = targets[iTarget];
					if (target is Building && el is BuildingEventLogic)
					{
						yield return ((BuildingEventLogic) el).InternalExecutionPerTargetCO((Building) target, OnlyEffect);
					}
					else if (target is Pipo && el is PipoEventLogic)
					{
						yield return ((PipoEventLogic) el).InternalExecutionPerTargetCO((Pipo) target, OnlyEffect);
					}
					else if (target is MapTerrain && el is TerrainEventLogic)
					{
						yield return ((TerrainEventLogic) el).InternalExecutionPerTargetCO((MapTerrain) target, OnlyEffect);
					}
					else if (target is Creature && el is CreatureEventLogic)
					{
						yield return ((CreatureEventLogic) el).InternalExecutionPerTargetCO((Creature) target, OnlyEffect);
					}
				}
			}
			else
			{
				// Taken when there are no targets or sequential per-target execution is off.
				yield return el.InternalExecutionCO(OnlyEffect); //default behaviour
			}
		}

		if (!IgnoreTaggigsForThisEffect)
		{
			if (el.eventDefinition.TagAssignments.HasElements())
			{
				foreach (var newTag in el.eventDefinition.TagAssignments)
				{
					Game.I.instructionsHandler.UnlockHint("Pip_Labels");

					LabelDefinition relatedLabel = null;
					TagAssignment actualTagAssignment = newTag;
					// A label trait redirects to the label's own TagAssignment and keeps the label
					// so AddTag receives it; any other trait uses the assignment as given.
					var labelTag = newTag.Trait as LabelTraitDefinition;
					if (labelTag != null)
					{
						relatedLabel = labelTag.LabelDef;
						actualTagAssignment = relatedLabel.TagAssignment;
					}

					// Options are drawn once per assignment, so every creature tagged by it gets
					// the same pair; a null subset gives a null option.
					var option = actualTagAssignment.OptionsSubset?.ChooseOne();
					var option2 = actualTagAssignment.OptionsSubset2?.ChooseOne();

					if (el.eventDefinition.TagLinkInverted)
					{
						// Inverted linking tags the workers that are not targets, instead of the
						// targets.
						for (int iCreature = 0; iCreature < creatures.Count; iCreature++)
						{
							var targetCreature = creatures[iCreature];
							if (targetCreature is Worker && !targets.Contains(targetCreature))
							{
								targetCreature.AddTag(actualTagAssignment.Trait, actualTagAssignment.Level,
									option, option2, relatedLabel);
								// Each tag added raises the logic's action value by TagAV.
								el.AddedActionValue += BalanceHelper.TagAV;
								if (!TConfig.I.SuperFastPassTurn_RemoveWaits)
								{
									yield return new UnityEngine.WaitForSeconds(TAGGING_REALIZATION_TIME);
								}
							}
						}
					}
					else
					{
						for (int iCreature = 0; iCreature < targets.Count; iCreature++)
						{
							var targetCreature = targets[iCreature];
							if (targetCreature is Worker)
							{
								((IGameplayElement) targetCreature).AddTag(actualTagAssignment.Trait,
									actualTagAssignment.Level, option, option2, relatedLabel);
                                el.AddedActionValue += BalanceHelper.TagAV;
								if (!TConfig.I.SuperFastPassTurn_RemoveWaits)
								{
									yield return new UnityEngine.WaitForSeconds(TAGGING_REALIZATION_TIME);
								}
							}
						}
					}
				}
			}

			if (el.eventDefinition.ConnectionAssignments.HasElements())
			{
				foreach (var newConnection in el.eventDefinition.ConnectionAssignments)
				{
					Game.I.instructionsHandler.UnlockHint("Pip_Connections");
					newConnection.SetUnlocked(false);
					newConnection.SetEncountered();

					// The first non-target creature is the partner for every target; only when all
					// creatures are targets does each target fall back to the first creature other
					// than itself.
					var sharedOther = creatures.FirstOrDefault(cr => !targets.Contains(cr));

					foreach (var target in targets)
					{
						Creature firstOther = null;
						foreach (var cre in creatures)
						{
							if (cre != target)
							{
								firstOther = cre;
								break;
							}
						}
						var otherCreature = sharedOther != null ? sharedOther : firstOther;

						// A link from the partner to this target that already uses this connection
						// is kept and the target is skipped; a link with a different label is
						// removed first.
						var existingLink = otherCreature.CurrentTagLinks.FirstOrDefault(tl => tl.Other == target);
						if (existingLink.Exists)
						{
							if (existingLink.labelDef == newConnection)
							{
								UnityEngine.Debug.Log(
									$"We already have this same connection between {target.name} and {otherCreature.name}");
								continue;
							}

							UnityEngine.Debug.LogWarning(
								$"We already have an existing connection between {target.name} and {otherCreature.name}");
							MonoSingleton<LabelsHandler>.I.RemoveTagLink(target as Pipo, existingLink.labelDef);
							if (!TConfig.I.SuperFastPassTurn_RemoveWaits)
							{
								yield return new UnityEngine.WaitForSeconds(TAGGING_REALIZATION_TIME);
							}
						}

						// The link is written on both sides with opposite isTarget flags; with
						// TagLinkInverted false the target's link has isTarget true and the
						// partner's false.
						var targetIsTarget = !el.eventDefinition.TagLinkInverted;
						var cl = new TagLink
						{
							labelId = newConnection.ID,
							otherDef = GameDefinitionType.PipDefinition,
							otherId = (otherCreature as Pipo).GetUID(),
							isTarget = targetIsTarget
						};
						(target as Creature).AddTagLink(cl, targetIsTarget);
						if (!TConfig.I.SuperFastPassTurn_RemoveWaits)
						{
							yield return new UnityEngine.WaitForSeconds(TAGGING_REALIZATION_TIME);
						}

						cl = new TagLink
						{
							labelId = newConnection.ID,
							otherDef = GameDefinitionType.PipDefinition,
							otherId = (target as Pipo).GetUID(),
							isTarget = !targetIsTarget
						};
						otherCreature.AddTagLink(cl, !targetIsTarget);
						if (!TConfig.I.SuperFastPassTurn_RemoveWaits)
						{
							yield return new UnityEngine.WaitForSeconds(TAGGING_REALIZATION_TIME);
						}

						// Action value grows by the connection's value once per linked target.
						el.AddedActionValue += cl.labelDef.ActionValue;
						// Names swap with the direction, so targetName always names the creature
						// whose link has isTarget true.
						var otherName = targetIsTarget
							? otherCreature.OwnName(true)
							: (target as Pipo).OwnName(true);
						var targetName = targetIsTarget
							? (target as Pipo).OwnName(true)
							: otherCreature.OwnName(true);
						// Hidden connections are still linked but add no message.
						if (!newConnection.Hidden)
						{
							var connName = newConnection.GetPrettyName(true);
							ShortMessageGUI.AddMessage(LocalizationEngine.GetText($"msg_target_taglink_{newConnection.TagLinkType}", connName, otherName, targetName),
								"connection", (target as Pipo), true);
						}
					}
				}
			}
		}
	}
}
