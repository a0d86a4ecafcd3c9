using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The village's elder (Game.I.elder): a worker that may build, that has the traits of the
/// current elder definition, follows the workers to the buildings they are sent to, and has the
/// visions through which events are foreseen (StartVision / StopVision).
/// </summary>
public class Elder : Worker
{
    public const float VISION_START_TIME = 0.5f;

    public override bool IsElder
    {
        get { return true; }
    }

    public ElderDefinition ElderDefinition
    {
        get
        {
            if (Game.I == null || Game.I.elderDefinitionHandler == null)
            {
                return null;
            }
            return Game.I.elderDefinitionHandler.GetCurrentElderDefinition();
        }
    }

    public override List<ParameterizedTrait> GetAllTraits()
    {
        List<ParameterizedTrait> all = base.GetAllTraits();
        ElderDefinition def = ElderDefinition;
        if (def != null)
        {
            all.AddRange(def.AllTraits.r);
        }
        return all;
    }

    public override bool NeedsFood
    {
        get { return false; }
    }

    #region Visions

    /// <summary>
    /// The elder stops where it is and falls into its vision.
    /// </summary>
    public IEnumerator StartVision()
    {
        PauseAllLogic();
        ExitBuilding();
        SetAnimation(AnimChoice.Think);
        if (!TConfig.I.SuperFastPassTurn_RemoveWaits)
        {
            yield return new WaitForSeconds(VISION_START_TIME);
        }
    }

    /// <summary>
    /// The vision ends: the elder goes about again.
    /// </summary>
    public IEnumerator StopVision()
    {
        SetAnimation(AnimChoice.Idle);
        yield return null;
        UnpauseAllLogic();
    }

    #endregion

    #region Following the village

    /// <summary>
    /// When free, the elder goes to see the building its workers were sent to.
    /// </summary>
    public void FollowWorkerTo(Building building)
    {
        if (building == null || !Free || AreMovementsBlocked() || HasWorkingBuilding())
        {
            return;
        }
        Do_TravelToPoint(building.GetWaitFrontPosition(1), true);
    }

    /// <summary>
    /// A building was placed: the elder walks there and points it out.
    /// </summary>
    public void ConfirmBuildingPosition(Vector3 worldPos)
    {
        if (!Free || AreMovementsBlocked() || HasWorkingBuilding())
        {
            return;
        }
        List<MovementBehaviour> newCourse = new List<MovementBehaviour>();
        TravelToPointMovement travel = AddNewMovementToCourse<TravelToPointMovement>(newCourse, 0);
        travel.worldPos = worldPos + Vector3.down * MovementHelper.PipsAroundRadius;
        travel.ignoreWalkability = true;
        IdleMovement yell = AddNewMovementToCourse<IdleMovement>(newCourse, 1f);
        yell.animChoice = AnimChoice.Yell;
        PerformCourse(newCourse);
    }

    #endregion

    protected override MovementBehaviour CreateFreeMovement()
    {
        if (HasWorkingBuilding() && WorkingBuilding.IsAnimatingWork)
        {
            return base.CreateFreeMovement();
        }
        return AddNewMovementToCourse<WanderElderMovement>(null, 0);
    }
}
