/*
 * Spawns three mist pieces at the left, right and top pivots and slides them between three
 * positions. Back is their spawn positions, Forward pulls them inward, and Hidden pushes them 5
 * units outward. Each move starts one coroutine per piece on its pixel transform and is skipped
 * when the mists are already in the requested position. Sprite colors and the sparser cloud
 * sprites come from three serialized SideMistsData presets, and the SideMist components and tagged
 * sparser objects are looked up lazily and cached on first use.
 */
using System;
using UnityEngine;

public class SideMistsController : GameVisualElement
{
    // Bias actual pivot's default position to movementDelta range
    public float sideMovementDeltaRange = 2f;
    /// <summary>
    /// Vertical counterpart of the side range: Forward lowers the top mist by this many units.
    /// </summary>
    public float upMovementDeltaRange = 2f;
    /// <summary>
    /// Duration passed to each move coroutine, together with movementCurve.
    /// </summary>
    public float movementPeriod = .5f;

    public AnimationCurve movementCurve;

    public GameObject leftPivot;
    public GameObject rightPivot;
    public GameObject upPivot;

    private GameVisualElement leftPivotGVE;
    private GameVisualElement rightPivotGVE;
    private GameVisualElement upPivotGVE;

    private Vector3 startLeftPos;
    private Vector3 startRightPos;
    private Vector3 startUpPos;

    /// <summary>
    /// Starts at Back, so a MoveBack before any other move does nothing.
    /// </summary>
    private SideMistsPosition currentPosition = SideMistsPosition.Back;
    public bool DEBUG_ANIMATIONS = false;

    private void Start()
    {
        // Instanciamos las Nubes
        var leftMistGo = leftPivot.GetComponent<PrefabStub>().Spawn();

        if (leftMistGo != null)
        {
            leftPivotGVE = leftMistGo.GetComponent<GameVisualElement>();

            // Spawn positions are recorded as the Back targets that every other position offsets
            // from.
            startLeftPos = leftPivotGVE.transform.localPosition;
            // Only the left mist's spawn sets this flag, and it gates every move method.
            foundMists = true;
        }

        var rightMistGo = rightPivot.GetComponent<PrefabStub>().Spawn();

        if (rightMistGo != null)
        {
            rightPivotGVE = rightMistGo.GetComponent<GameVisualElement>();

            startRightPos = rightPivotGVE.transform.localPosition;
        }

        var upMistGo = upPivot.GetComponent<PrefabStub>().Spawn();

        if (upMistGo != null)
        {
            upPivotGVE = upMistGo.GetComponent<GameVisualElement>();

            startUpPos = upPivotGVE.transform.localPosition;
        }
    }

    /// <summary>
    /// Returns the mists to Back and reapplies the default preset.
    /// </summary>
    public void ResetGameState()
    {
        MoveBack();
        SetDefaultSprites();
    }

    #region Movement

    void Update()
    {
        // With DEBUG_ANIMATIONS on, V moves forward, B moves back and N applies the cloudy preset.
        if (DEBUG_ANIMATIONS)
        {
            if (Input.GetKeyDown(KeyCode.V))
            {
                MoveForward();
            }

            if (Input.GetKeyDown(KeyCode.B))
            {
                MoveBack();
            }

            if (Input.GetKeyDown(KeyCode.N))
            {
                SetSprites(cloudyMists);
            }
        }
    }


    public void MoveForward()
    {
        if (!foundMists)
            return;

        if (currentPosition == SideMistsPosition.Forward)
            return;

        // The state is set before the coroutines start, so a second call while they run returns
        // early.
        currentPosition = SideMistsPosition.Forward;
        
        // Left moves right and right moves left by sideMovementDeltaRange, and the top mist moves
        // down by upMovementDeltaRange, all relative to their spawn positions.
        StartCoroutine(MoveLocalCO(leftPivotGVE.pixelTransform, movementPeriod, leftPivotGVE.SmoothLocalPos, startLeftPos + Vector3.right*sideMovementDeltaRange, movementCurve));
        StartCoroutine(MoveLocalCO(rightPivotGVE.pixelTransform, movementPeriod, rightPivotGVE.SmoothLocalPos, startRightPos + Vector3.left*sideMovementDeltaRange, movementCurve));
        StartCoroutine(MoveLocalCO(upPivotGVE.pixelTransform, movementPeriod, upPivotGVE.SmoothLocalPos, startUpPos + Vector3.down*upMovementDeltaRange, movementCurve));
    }

    public void MoveBack()
    {
        if (!foundMists)
            return;

        if (currentPosition == SideMistsPosition.Back)
            return;

        currentPosition = SideMistsPosition.Back;

        StartCoroutine(MoveLocalCO(leftPivotGVE.pixelTransform, movementPeriod, leftPivotGVE.SmoothLocalPos, startLeftPos, movementCurve));
        StartCoroutine(MoveLocalCO(rightPivotGVE.pixelTransform, movementPeriod, rightPivotGVE.SmoothLocalPos, startRightPos, movementCurve));
        StartCoroutine(MoveLocalCO(upPivotGVE.pixelTransform, movementPeriod, upPivotGVE.SmoothLocalPos, startUpPos, movementCurve));
    }

    public void MoveHidden()
    {
        if (!foundMists)
            return;

        if (currentPosition == SideMistsPosition.Hidden)
            return;

        currentPosition = SideMistsPosition.Hidden;

        // Each piece goes 5 units further out from its spawn position: left further left, right
        // further right, and top upward.
        StartCoroutine(MoveLocalCO(leftPivotGVE.pixelTransform, movementPeriod, leftPivotGVE.SmoothLocalPos, startLeftPos + Vector3.left*5f, movementCurve));
        StartCoroutine(MoveLocalCO(rightPivotGVE.pixelTransform, movementPeriod, rightPivotGVE.SmoothLocalPos, startRightPos + Vector3.right*5f, movementCurve));
        StartCoroutine(MoveLocalCO(upPivotGVE.pixelTransform, movementPeriod, upPivotGVE.SmoothLocalPos, startUpPos + Vector3.up*5f, movementCurve));
    }

    #endregion

    #region Sprite Management

    SideMist[] sideMists;
    GameObject[] sparsers;
    GameObject[] mids;

    public void SetSpriteColors(Color color)
    {
        // Includes inactive SideMist objects under the world transform. The array is cached, so
        // mists added later are not picked up.
        if (sideMists == null) sideMists = Game.I.WorldTransform.GetComponentsInChildren<SideMist>(true);

        foreach (var sm in sideMists)
        {
            sm.GetComponentsInChildren<SpriteRenderer>(true).ForEach(x => x.color = color);
        }
    }

    public void SetSprites(Sprite denserSprite, Sprite sparserSprite, Color color)
    {
        if (sideMists == null) sideMists = Game.I.WorldTransform.GetComponentsInChildren<SideMist>(true);
        // FindGameObjectsWithTag returns active objects only, and the result is cached on the
        // first call.
        if (sparsers == null) sparsers = GameObject.FindGameObjectsWithTag("SparserCloud");

        // Every SpriteRenderer under each SideMist takes the color, then each sparser-tagged
        // object's own SpriteRenderer gets sparserSprite.
        SetSpriteColors(color);

        foreach (var sparser in sparsers)
        {
            sparser.GetComponent<SpriteRenderer>().sprite = sparserSprite;
        }
    }

    public void SetSprites(SideMistsData sideMistsData)
    {
        SetSprites(sideMistsData.denserSprite, sideMistsData.sparserSprite, sideMistsData.spriteColor);
    }

    public enum SideMistsType
    {
        Default,
        Clouds,
        Apocalypse,
        Custom
    }

    /// <summary>
    /// Custom has no case, so it falls to the default branch, which throws.
    /// </summary>
    public void SetSprites(SideMistsType sType)
    {
        switch (sType)
        {
            case SideMistsType.Default:
                SetSprites(defaultMists);
                break;
            case SideMistsType.Clouds:
                SetSprites(cloudyMists);
                break;
            case SideMistsType.Apocalypse:
                SetSprites(apocalypseMists);
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(sType), sType, null);
        }
    }

    private void SetDefaultSprites()
    {
        SetSprites(defaultMists);
    }

    #endregion

    #region Sine Movement Stuff

    private void PrepareSineMoves()
    {
        if (sideMists == null) sideMists = Game.I.WorldTransform.GetComponentsInChildren<SideMist>(true);
        if (sparsers == null) sparsers = GameObject.FindGameObjectsWithTag("SparserCloud");

        foreach (var sm in sideMists)
        {
            sm.GetComponent<SineMove>().magnitude = CRandom.I.FloatCosmetic(0.1f, 0.3f);
            if (sm.transform.position.x > 0f)
            {
                sm.GetComponent<SineMove>().magnitude *= -1f;
            }
        }

        foreach (var sc in sparsers)
        {
            sc.GetComponent<SineMove>().magnitude = CRandom.I.FloatCosmetic(0.3f, 0.5f);
            if (sc.transform.position.x > 0f)
            {
                sc.GetComponent<SineMove>().magnitude *= -1f;
            }
        }
    }

    #endregion

    /// <summary>
    /// One preset: a tint plus the two sprites.
    /// </summary>
    [Serializable]
    public class SideMistsData
    {
        public Color spriteColor;
        public Sprite denserSprite;
        public Sprite sparserSprite;
    }

    public SideMistsData defaultMists;
    public SideMistsData cloudyMists;
    public SideMistsData apocalypseMists;

    /// <summary>
    /// Stays false if the left mist failed to spawn, which turns the move methods into no-ops.
    /// </summary>
    private bool foundMists = false;
}
