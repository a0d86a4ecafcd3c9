using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One step of a creature's course (a component on its own child object of the creature, or a
/// blueprint on an event's object that is copied onto the creature). The creature plays its
/// course step by step: PlayCO runs the step's IN_PlayCO each frame until it ends, its
/// maxDuration (when above 0) runs out, or the creature interrupts it; Cleanup then runs.
/// The coroutines below move the creature in the village (world positions) at the speed of
/// speedChoice and are the building blocks of the steps.
/// </summary>
public abstract class MovementBehaviour : MonoBehaviour
{
    /// <summary>
    /// Below this distance (world units) a point counts as reached.
    /// </summary>
    public const float REACH_EPSILON = 0.005f;

    [Header("Movement")]
    public Creature creature;
    public bool canInterruptTalk;
    public bool canInterruptMove;
    public PipSpeedChoice speedChoice = PipSpeedChoice.Walk;
    public AnimChoice animChoice = AnimChoice.Walk;

    /// <summary>
    /// Seconds the step may last at most; 0 lets it run until it ends by itself.
    /// </summary>
    public float maxDuration;

    /// <summary>
    /// Set by whoever wants the current waits cut short (In_WaitCO and In_WaitForeverCO end).
    /// </summary>
    protected bool waitInterrupt;

    private bool playing;
    private bool finished;
    private bool interrupted;

    /// <summary>
    /// Sets the step's own interrupt flags, speed and animation: when it is created for a course
    /// (the creator may change them afterwards), and on Reset.
    /// </summary>
    public virtual void LoadDefaults()
    {
    }

    protected virtual void Reset()
    {
        LoadDefaults();
    }

    /// <summary>
    /// The step itself.
    /// </summary>
    protected abstract IEnumerator IN_PlayCO();

    /// <summary>
    /// Runs when the step ends, however it ends.
    /// </summary>
    protected virtual void Cleanup()
    {
    }

    #region Selection (free courses picked among blueprints)

    /// <summary>
    /// Called at the start of each turn on blueprints, so that they forget what they cached.
    /// </summary>
    public virtual void ResetTurn()
    {
    }

    protected virtual bool PrepareTargets(Creature c, bool checkOnly)
    {
        return true;
    }

    protected virtual bool Internal_IsSelectableFor(Creature c)
    {
        return true;
    }

    /// <summary>
    /// How much likelier this step is for the creature (1 by default).
    /// </summary>
    public virtual float MeasureWeightMultiplier(Creature creature)
    {
        return 1f;
    }

    public bool IsSelectableFor(Creature c)
    {
        return PrepareTargets(c, false) && Internal_IsSelectableFor(c);
    }

    public bool PrepareFor(Creature c)
    {
        return PrepareTargets(c, false);
    }

    /// <summary>
    /// A weight that falls with the distance between two points: 1 on the spot, 0.5 at one grid
    /// width.
    /// </summary>
    protected float DistanceWeight(Vector3 a, Vector3 b)
    {
        float d = Vector2.Distance(a, b);
        float span = Mathf.Max(Grid.GRID_WIDTH, 1f);
        return 1f / (1f + d / span);
    }

    #endregion

    #region Playing

    public void Bind(Creature c, float duration)
    {
        creature = c;
        maxDuration = duration;
    }

    /// <summary>
    /// Plays the step to its end: its animation and speed apply to the creature, IN_PlayCO runs
    /// (on this step's object) until it ends, the time runs out or the step is interrupted.
    /// </summary>
    public IEnumerator PlayCO()
    {
        playing = true;
        finished = false;
        interrupted = false;
        if (creature == null)
        {
            creature = GetComponentInParent<Creature>();
        }
        if (creature == null)
        {
            Debug.LogError("Movement " + name + " has no creature. Skip.");
            playing = false;
            finished = true;
            yield break;
        }
        creature.ApplyMovementSettings(this);

        bool innerDone = false;
        Coroutine inner = StartCoroutine(RunInnerCO(() => innerDone = true));
        float elapsed = 0f;
        while (!innerDone && !interrupted)
        {
            if (maxDuration > 0 && elapsed >= maxDuration)
            {
                break;
            }
            yield return null;
            elapsed += Time.deltaTime;
            if (this == null)
            {
                yield break;
            }
        }
        if (!innerDone && inner != null)
        {
            StopCoroutine(inner);
        }
        Finish();
    }

    private IEnumerator RunInnerCO(System.Action onDone)
    {
        yield return IN_PlayCO();
        onDone();
    }

    /// <summary>
    /// Ends the step at once (its Cleanup runs).
    /// </summary>
    public void Interrupt()
    {
        interrupted = true;
        waitInterrupt = true;
        if (!playing)
        {
            return;
        }
        StopAllCoroutines();
        Finish();
    }

    private void Finish()
    {
        if (finished)
        {
            return;
        }
        finished = true;
        playing = false;
        if (creature != null)
        {
            Cleanup();
        }
    }

    #endregion

    #region Positions

    /// <summary>
    /// A world position as a position in the village (relative to the world's root), the way the
    /// grid and the walkable grid read positions.
    /// </summary>
    public static Vector3 ToVillagePos(Vector3 worldPos)
    {
        if (Game.I == null || Game.I.WorldTransform == null)
        {
            return worldPos;
        }
        return worldPos - Game.I.WorldTransform.position;
    }

    public static Vector3 ToWorldPos(Vector3 villagePos)
    {
        if (Game.I == null || Game.I.WorldTransform == null)
        {
            return villagePos;
        }
        return villagePos + Game.I.WorldTransform.position;
    }

    #endregion

    #region Waits

    protected IEnumerator In_WaitCO(float seconds)
    {
        float t = 0;
        while (t < seconds && !waitInterrupt)
        {
            yield return null;
            t += Time.deltaTime;
        }
    }

    /// <summary>
    /// Waits until the step is interrupted (or replaced).
    /// </summary>
    protected IEnumerator In_WaitForeverCO()
    {
        while (!waitInterrupt)
        {
            yield return null;
        }
    }

    #endregion

    #region Going to points

    /// <summary>
    /// Straight to the point, at the step's speed, until within tolerance.
    /// </summary>
    protected IEnumerator IN_FinalGoTowardsPointCO(Vector3 worldPos, float tolerance = 0)
    {
        float reach = Mathf.Max(tolerance, REACH_EPSILON);
        while (creature != null)
        {
            if (creature.IsMovementHeld)
            {
                yield return null;
                continue;
            }
            Vector3 pos = creature.tr.position;
            Vector3 delta = worldPos - pos;
            delta.z = 0;
            float dist = delta.magnitude;
            if (dist <= reach)
            {
                break;
            }
            float speed = creature.GetWorldSpeed(speedChoice);
            if (speed <= 0)
            {
                yield return null;
                continue;
            }
            float step = speed * Time.deltaTime;
            creature.LookTowards(worldPos);
            if (step >= dist - reach)
            {
                Vector3 end = pos + delta / dist * Mathf.Max(0, dist - Mathf.Min(reach, tolerance));
                creature.SetPos(end, true);
                break;
            }
            creature.SetPos(pos + delta / dist * step, true);
            yield return null;
        }
    }

    /// <summary>
    /// To a point of the village, along the map's path between their tiles: the creature ends on
    /// the nearest point it may stand on unless walkability is ignored.
    /// </summary>
    protected IEnumerator In_TravelToWorldPointCO(Vector3 worldPos, bool ignoreWalkability, float tolerance = 0)
    {
        Vector3 target = worldPos;
        if (!ignoreWalkability && !creature.CanPassOnUnwalkableTerrain && !MovementHelper.IsPickableWorldPos(target, false, true))
        {
            target = MovementHelper.GetPickablePositionAround(target);
        }
        creature.SetReachingTarget(true);
        yield return IN_FollowPathCO(target);
        yield return IN_FinalGoTowardsPointCO(target, tolerance);
        creature.SetReachingTarget(false);
    }

    /// <summary>
    /// Through the centres of the tiles between the creature's tile and the target's (their path on
    /// the grid, water only for flying creatures); nothing when both are on one tile, off the
    /// grid, or when there is no path.
    /// </summary>
    protected IEnumerator IN_FollowPathCO(Vector3 worldTarget)
    {
        Grid grid = Game.I != null ? Game.I.grid : null;
        if (grid == null || creature.CanPassOnUnwalkableTerrain)
        {
            yield break;
        }
        bool flying = creature.definition != null && creature.definition.flying;
        Cell start = grid.PosToCell(ToVillagePos(creature.tr.position));
        Cell end = grid.PosToCell(ToVillagePos(worldTarget));
        if (start == null || end == null || start == end)
        {
            yield break;
        }
        List<Cell> path = new List<Cell>(grid.FindPathTo(start, end, flying));
        for (int i = 1; i < path.Count - 1; i++)
        {
            yield return IN_FinalGoTowardsPointCO(ToWorldPos(path[i].pos));
        }
    }

    protected IEnumerator In_TravelToPointThenFace(Vector3 worldPos, bool faceRight, bool ignoreWalkability)
    {
        yield return In_TravelToWorldPointCO(worldPos, ignoreWalkability);
        if (faceRight)
        {
            creature.LookRight();
        }
        else
        {
            creature.LookLeft();
        }
        creature.SetAnimation(AnimChoice.Idle);
    }

    /// <summary>
    /// Follows a transform (it may move) until within tolerance of it.
    /// </summary>
    protected IEnumerator In_TravelTowardsTransformCO(Transform target, float tolerance)
    {
        float reach = Mathf.Max(tolerance, REACH_EPSILON);
        creature.SetReachingTarget(true);
        while (creature != null && target != null)
        {
            Vector3 pos = creature.tr.position;
            Vector3 delta = target.position - pos;
            delta.z = 0;
            float dist = delta.magnitude;
            if (dist <= reach)
            {
                break;
            }
            float speed = creature.GetWorldSpeed(speedChoice);
            float step = Mathf.Min(speed * Time.deltaTime, dist - reach);
            if (step > 0)
            {
                creature.LookTowards(target.position);
                creature.SetPos(pos + delta / dist * step, true);
            }
            yield return null;
        }
        if (creature != null)
        {
            creature.SetReachingTarget(false);
        }
    }

    /// <summary>
    /// Follows a transform; with keepFollowing it goes on following it after reaching it, until
    /// the step ends.
    /// </summary>
    protected IEnumerator In_TravelFollowTransformCO(Transform target, bool keepFollowing, float tolerance)
    {
        do
        {
            yield return In_TravelTowardsTransformCO(target, tolerance);
            if (keepFollowing)
            {
                yield return null;
            }
        }
        while (keepFollowing && target != null && !waitInterrupt);
    }

    #endregion

    #region Buildings and terrains

    /// <summary>
    /// In front of the building (its first waiting spot); around it, a random spot on a ring of
    /// tolerance around it instead.
    /// </summary>
    protected IEnumerator IN_GoTowardsBuilding(Building building, float tolerance = 0, bool aroundIt = false)
    {
        if (building == null)
        {
            yield break;
        }
        Vector3 target = building.GetWaitFrontPosition(0);
        if (aroundIt)
        {
            float radius = Mathf.Max(tolerance, MovementHelper.PipsAroundRadius);
            target = building.transform.position + MovementHelper.GetPosOnCircle(CRandom.I.IntCosmetic(12), radius, 0, 30f);
            tolerance = 0;
        }
        yield return In_TravelToWorldPointCO(target, true, tolerance);
    }

    protected IEnumerator IN_GoInsideCO(Building building)
    {
        yield return IN_GoTowardsBuilding(building);
        if (building != null)
        {
            creature.EnterBuilding(building);
        }
    }

    /// <summary>
    /// Onto a building that can be walked over (a bridge, a square): to its centre.
    /// </summary>
    protected IEnumerator In_GoWalkOverCO(Building building)
    {
        if (building == null)
        {
            yield break;
        }
        yield return In_TravelToWorldPointCO(building.transform.position, true);
    }

    /// <summary>
    /// To the building's support while it is being built (a few pixels below its centre).
    /// </summary>
    protected IEnumerator IN_TravelToWipOfBuildingCO(Building building, int extraPixels)
    {
        if (building == null)
        {
            yield break;
        }
        Vector3 target = building.transform.position + Vector3.down * ViewGrid.PixelToWorld(extraPixels);
        yield return In_TravelToWorldPointCO(target, true);
    }

    /// <summary>
    /// To the edge of a terrain facing the given point (the creature stops inside the tile, at the
    /// side nearest to the point).
    /// </summary>
    protected IEnumerator IN_TravelToTerrainEdgeCO(Vector3 fromWorldPos, ITerrainSelectable terrain)
    {
        Vector3 centre;
        MapTerrain mapTerrain = terrain as MapTerrain;
        if (mapTerrain != null)
        {
            centre = mapTerrain.transform.position;
        }
        else if (terrain is Component component)
        {
            centre = component.transform.position;
        }
        else
        {
            yield break;
        }
        Vector3 delta = fromWorldPos - centre;
        delta.z = 0;
        Vector3 target = centre;
        if (delta.sqrMagnitude > 0.0001f)
        {
            Vector3 dir = delta.normalized;
            target = centre + new Vector3(dir.x * Grid.CELL_HALFSIZE_X, dir.y * Grid.CELL_HALFSIZE_Y) * 0.8f;
        }
        yield return In_TravelToWorldPointCO(target, true);
    }

    #endregion

    #region Wandering

    /// <summary>
    /// One walk of up to a tile in a random direction, to a point the creature may stand on (after
    /// a few tries it stays).
    /// </summary>
    protected IEnumerator IN_GoToRandomWalkableDirectionCO()
    {
        Vector3 pos = creature.tr.position;
        for (int attempt = 0; attempt < 8; attempt++)
        {
            float angle = CRandom.I.FloatCosmetic(0, 2 * Mathf.PI);
            float distance = CRandom.I.FloatCosmetic(0.25f, 1f) * Grid.CELL_SIZE_X;
            Vector3 target = pos + new Vector3(Mathf.Cos(angle) * distance, Mathf.Sin(angle) * distance * 0.75f);
            if (creature.CanPassOnUnwalkableTerrain || MovementHelper.IsPickableWorldPos(target, false, true))
            {
                yield return IN_FinalGoTowardsPointCO(target);
                yield break;
            }
        }
        yield return In_WaitCO(0.5f);
    }

    /// <summary>
    /// To a random point that can be reached within a tile of a village position.
    /// </summary>
    protected IEnumerator IN_GoToRandomReachableTileCloseTo(Vector3 villagePos)
    {
        Vector3 centre = ToWorldPos(villagePos);
        for (int attempt = 0; attempt < 8; attempt++)
        {
            Vector3 target = centre + new Vector3(CRandom.I.FloatCosmetic(-1f, 1f) * Grid.CELL_SIZE_X,
                CRandom.I.FloatCosmetic(-1f, 1f) * Grid.CELL_SIZE_Y);
            if (MovementHelper.IsPickableWorldPos(target, false, true))
            {
                yield return IN_FinalGoTowardsPointCO(target);
                yield break;
            }
        }
        yield return In_WaitCO(0.5f);
    }

    /// <summary>
    /// Away from the village: to a random point beyond the grid's edge on the left or the right.
    /// </summary>
    protected IEnumerator IN_GoToRandomUnreachableTile()
    {
        float side = CRandom.I.RollCosmetic(0.5f) ? 1f : -1f;
        Vector3 villageTarget = new Vector3(side * (Grid.GRID_WIDTH / 2f + Grid.CELL_SIZE_X),
            CRandom.I.FloatCosmetic(-0.5f, 0.5f) * Grid.GRID_HEIGHT);
        yield return IN_FinalGoTowardsPointCO(ToWorldPos(villageTarget));
    }

    #endregion
}
