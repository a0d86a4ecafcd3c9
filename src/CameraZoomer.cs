/*
 * Moves the camera and animates its orthographic size between three zoom states: zoomed out,
 * unzoomed and zoomed in. It moves by writing the negated camera position to a transform. Each
 * public request (ZoomTo, ZoomOut, ResetZoom, MoveTo, the follow methods and their coroutine
 * forms) first stores start and target positions and from/to ortho sizes in shared fields. NewZoom
 * then restarts the single ZoomCO coroutine, which either only moves (MoveCO) or interpolates
 * position and size along configured curves. Update turns keyboard, mouse-drag, joystick and
 * screen-edge input into panning and zoom steps, and LateUpdate advances target following.
 * Initialise must run before anything else, because it sets the static instance, the
 * PixelTransform and the base ortho size.
 */
using System;
using System.Collections;
using UnityEngine;

public class CameraZoomer : GameVisualElement
{
    public static bool MOBILE_CONTROLS = false;
    /// <summary>
    /// Scales ZoomedOutSize. For example, with a base size of 5, a zoomRatio of 2 and 1 here, the
    /// zoomed-out size is 10.
    /// </summary>
    public float ZoomOutPercent = 1f;
    /// <summary>
    /// Its Value, which lies between 0 and 1 once SetOption has run, multiplies PanSpeed.
    /// </summary>
    public FloatOption PanOption = new FloatOption(1, 9);
    /// <summary>
    /// A pinch only counts when deltaScale goes above this value or below its negative; anything in
    /// between is ignored.
    /// </summary>
    private readonly float mobileZoomThreshold = 0.1f;
    /// <summary>
    /// The drag offset is divided by this value. At ZoomLevel exactly 0 or 1 it is then multiplied
    /// by this value over 130 or 260, so there the multiplier cancels out.
    /// </summary>
    public float PanMouseMultiplier = 50f;
    /// <summary>
    /// When true, lastUnzoomedPos follows the camera every LateUpdate and after each finished zoom
    /// or move, so a reset returns close to where the camera already is.
    /// </summary>
    private static bool UPDATE_UNZOOMED_ALWAYS = true;
    private bool Verbose => DConfig.I.zoomVerbose;
    /// <summary>
    /// Centre of the clamping box that SetPos applies to manual and limited movement.
    /// </summary>
    public Vector2Int ViewCenter;
    /// <summary>
    /// ZoomInRefreshSizes clamps steps to the range -1..1, so these three values are the only
    /// states it produces.
    /// </summary>
    private const int ZOOM_IN = 1;
    private const int UNZOOM = 0;
    private const int ZOOM_OUT = -1;
    /// <summary>
    /// Changes when a request is made, not when its animation ends.
    /// </summary>
    private int _zoomedChoice;
    /// <summary>
    /// True for the whole run of ZoomCO, including move-only runs; WaitForEndOfZoom polls it.
    /// </summary>
    private bool _isPerformingZoomCO;
    /// <summary>
    /// True only while the size is animating. While it is set, gestures and FollowStep do nothing.
    /// </summary>
    private bool _isAnimatingZoom;

    private int ZoomRatio => GConfig.I.zoomRatio;

    private bool DiscreteZoom => GConfig.I.discreteZoom;
    private int DiscreteZoomPhases => GConfig.I.discreteZoomPhases;

    private bool EnablePanningButton => GConfig.I.enablePanningButton;

    /// <summary>
    /// Holding shift doubles the speed. For example, panningSpeed 10 with an option value of 0.5
    /// gives 5, or 10 with shift held.
    /// </summary>
    private float PanSpeed
    {
        get
        {
            float multiplier = 1f;
            if (StaticInput.InputKeep(GameInput.shift))
            {
                multiplier = 2f;
            }

            return GConfig.I.panningSpeed * multiplier * PanOption.Value;
        }
    }

    /// <summary>
    /// Fraction of the viewport at each edge where a mouse cursor starts edge panning.
    /// </summary>
    private float PanningThreshold => GConfig.I.panningScreenThreshold;

    [HeaderAttribute("Parameters")]
    public float minFollowSpeed = 2f;
    public float maxFollowSpeed = 10f;
    /// <summary>
    /// Once the follow distance is inside this radius, FollowStep snaps to the target and stays
    /// locked to it.
    /// </summary>
    public float zoomFollowMagnetThreshold = 0.1f;
    /// <summary>
    /// Together with the magnet threshold, sets the divisor that turns distance into follow speed.
    /// </summary>
    public float fastFollowDistance = 2f;
    public int followWindowSize = 10;

    /// <summary>
    /// Half-extents of the clamp box used by SetPos; SetPos enlarges them with the zoom scale.
    /// </summary>
    public int CameraZoomedLimitX => Game.I.elderDefinitionHandler.GetCurrentElderDefinition().DefaultDetails.GridViewX;

    public int CameraZoomedLimitY => Game.I.elderDefinitionHandler.GetCurrentElderDefinition().DefaultDetails.GridViewY;

    /// <summary>
    /// Set by manual requests and by keyboard or edge panning. It turns on clamping in SetPos and
    /// makes ZoomCO use the manual period.
    /// </summary>
    private bool _isManual;

    public bool AllowZoomAndPan => GConfig.I.allowZoomAndPan;

    /// <summary>
    /// Captured from the main camera. All three zoom sizes are derived from it.
    /// </summary>
    private float _unzoomedOrthoSize;

    /// <summary>
    /// 0 when unzoomed, rising toward 1 when zoomed in and falling toward -1 when zoomed out.
    /// ZoomCO rewrites it every frame.
    /// </summary>
    private float _globalZoomLevel;

    /// <summary>
    /// Camera-space positions: start and target of the current request.
    /// </summary>
    private Vector3 zoomFrom;
    private Vector3 zoomTo;
    private float orthoSizeFrom;
    private float orthoSizeTo;
    /// <summary>
    /// Follow target. When it is set, ZoomCO and MoveCO re-read its position every frame.
    /// </summary>
    private Transform zoomToTr;
    public static CameraZoomer I;

    public float ZoomedOutSize => _unzoomedOrthoSize * ZoomRatio * ZoomOutPercent;

    public float UnzoomedSize => _unzoomedOrthoSize;

    /// <summary>
    /// With a base size of 5 and a ratio of 2, this gives 2.5.
    /// </summary>
    public float ZoomedInSize => _unzoomedOrthoSize / ZoomRatio;

    private bool ShouldHideMenusOnManualZoom => !OConfig.Instance.allowZoomedInGameplay;

    private bool ZoomAtCursor
    {
        get { return GConfig.I.zoomAtCursor; }
    }

    private TKPinchRecognizer pinchRecognizer;

    private TKPanRecognizer panRecognizer;
    private PixelTransform pixelTransform;

    /// <summary>
    /// When unzoomed or zoomed out, panning is only allowed if at least one out-panning axis is
    /// enabled.
    /// </summary>
    public bool PanEnabled => IsZoomedIn || GConfig.I.PanOutHorizontal || GConfig.I.PanOutVertical;

    public bool IsZoomedIn => _zoomedChoice == ZOOM_IN;

    public bool IsUnzoomed => _zoomedChoice == UNZOOM;

    /// <summary>
    /// True when zoomed in and also when zoomed out.
    /// </summary>
    public bool IsZoomed => !IsUnzoomed;

    public bool IsZoomedOut => _zoomedChoice == ZOOM_OUT;

    public float ZoomLevel => _globalZoomLevel;

    /// <summary>
    /// Runs from 1 at level 0 to 2 at level 1, so level 0.5 gives 1.5. Negative levels move toward
    /// the constant on the second lerp.
    /// </summary>
    public float ZoomScale
    {
        get
        {
            if (ZoomLevel > 0)
            {
                return Mathf.Lerp(1f, 2f, ZoomLevel);
            }

            return Mathf.Lerp(1f, 0.41681817f, -ZoomLevel);
        }
    }

    /// <summary>
    /// The negative side reaches 0.5 at level -1; for example, level -0.5 gives 0.75.
    /// </summary>
    public float ZoomScaleUnclamped
    {
        get
        {
            if (ZoomLevel > 0)
            {
                return Mathf.Lerp(1f, 2f, ZoomLevel);
            }

            return Mathf.Lerp(1f, 0.5f, -ZoomLevel);
        }
    }

    public float ZoomScale_ClampedToVisible => Mathf.Max(1f, ZoomScale);

    /// <summary>
    /// Gates only edge panning.
    /// </summary>
    public bool CanPan { get; set; }

    /// <summary>
    /// Also used as the pan speed factor when CONTINUOUS_ALIGN_TO_VIEW is set.
    /// </summary>
    private const float maxZoomCooldown = 0.2f;
    /// <summary>
    /// Counts down in Update; zoom input is ignored until it reaches zero or below.
    /// </summary>
    private float zoomCooldown;
    /// <summary>
    /// Mouse position and camera position when the pan button was pressed. A drag places the camera
    /// relative to these anchors rather than adding up steps.
    /// </summary>
    private Vector3 startDragPos;
    private Vector3 startDragCameraPos;
    private Vector3 currentDragPos;
    /// <summary>
    /// Cleared at the start of each Update and set while a drag is past its threshold.
    /// </summary>
    public bool isDragging;
    public bool isConsumingDraggingAction;
    /// <summary>
    /// Target used by InternalResetZoom.
    /// </summary>
    private Vector3 lastUnzoomedPos;
    /// <summary>
    /// Scales every per-frame pan step, together with PanSpeed and deltaTime.
    /// </summary>
    private readonly float manualControlSpeed = 0.015625f;
    /// <summary>
    /// While true, Update does not pan manually and LateUpdate calls FollowStep.
    /// </summary>
    private bool isZoomFollowing;
    private Coroutine zoomFollowCo;
    private Coroutine zoomCo;
    /// <summary>
    /// Turns on clamping in SetPos just as _isManual does. Every new request clears it; only
    /// ZoomFollowCO can set it.
    /// </summary>
    private bool upToLimit;
    /// <summary>
    /// Once set, FollowStep locks onto the target every frame until a new follow, an explicit
    /// target or a pause clears it.
    /// </summary>
    private bool hasSnapped;
    public Vector3 CurrentZoomPos => CameraPos;

    /// <summary>
    /// UpdateUnzoomedOrthoSize must come before ResetZoomLevel; otherwise the reset would apply a
    /// base size that has not been captured yet.
    /// </summary>
    public void Initialise()
    {
        I = this;
        pixelTransform = Game.I.WorldTransform.GetOrAddComponent<PixelTransform>();
        _isAnimatingZoom = false;
        CanPan = true;
        UpdateUnzoomedOrthoSize();
        ResetZoomLevel();
    }

    public void UpdateUnzoomedOrthoSize()
    {
        _unzoomedOrthoSize = Game.I.MainCamera.orthographicSize;
    }

    /// <summary>
    /// Pinching out past the threshold steps in, pinching in past it resets the zoom, and touch
    /// panning only works when zoomed in. None of this acts during a size animation.
    /// </summary>
    public void EnableMobileControl()
    {
        pinchRecognizer = new TKPinchRecognizer();
        TouchKit.addGestureRecognizer(pinchRecognizer);
        pinchRecognizer.gestureRecognizedEvent += (TKPinchRecognizer r) =>
        {
            if (!InputEnabler.Instance.CanInteractInGame) return;
            if (!Game.I.IsPlayTime()) return;
            if (_isAnimatingZoom) return;

            if (r.deltaScale > mobileZoomThreshold) ManualZoomIn();
            else if (r.deltaScale < -mobileZoomThreshold) ManualResetZoom();
        };


        panRecognizer = new TKPanRecognizer(0);
        TouchKit.addGestureRecognizer(panRecognizer);

        panRecognizer.gestureRecognizedEvent += (r) =>
        {
            if (!IsZoomedIn) return;
            if (_isAnimatingZoom) return;
            SetPos(CameraPos + (Vector3)r.deltaTranslation * (Time.deltaTime * manualControlSpeed * PanSpeed), true);
        };
    }

    public void Update()
    {
        isDragging = false;
        if (Config.DEBUG_KEYS)
        {
            if (Input.GetKeyDown(KeyCode.Z)) // Zoom to center
                ZoomTo(Vector3.zero);

            if (Input.GetKeyDown(KeyCode.X)) // Unzoom
                ResetZoom();
        }

        // When the mouse is the current input system, the cursor must also be on screen.
        if (PCInputController.ENABLED && InputEnabler.Instance.CanInteractInGame &&
            (StaticInput.CurrentInputSystem != InputSystem.Mouse || StaticInput.IsMouseOnScreen()))
        {
            if (zoomCooldown >= 0) zoomCooldown -= Time.deltaTime;
            if (Game.I.IsPlayTime() && !UIUtils.IsOnGUI())
            {
                // Zoom in moves one state up from unzoomed or zoomed out. Zoom out resets from
                // zoomed in or steps out from unzoomed, and does nothing when already zoomed out.
                if (zoomCooldown <= 0)
                    if (StaticInput.InputDown(GameInput.cameraZoomIn))
                    {
                        if (IsUnzoomed) ManualZoomIn();
                        else if (IsZoomedOut) ManualZoomIn();
                    }
                    else if (StaticInput.InputDown(GameInput.cameraZoomOut))
                    {
                        if (IsZoomedIn) ManualResetZoom();
                        else if (IsUnzoomed) ManualZoomOut();
                    }
            }

            // Panning works during play time, or when zoomed gameplay is allowed and no events are
            // showing, and never while following.
            if ((Game.I.IsPlayTime() ||
                 (OConfig.Instance.allowZoomedInGameplay && !Game.I.IsShowingEvents())) && 
                PanEnabled && !isZoomFollowing)
            {
                Vector3 motion = Vector3.zero;
                Vector3 viewport = Vector3.zero;
                bool manual = false;

                //Panning by dragging with mouse
                if (EnablePanningButton)
                {
                    if (StaticInput.InputDown(GameInput.cameraPan))
                    {
                        startDragPos = Input.mousePosition;
                        startDragCameraPos = CameraPos;
                    }

                    // Example at level 0: the mouse moves 130 px left, so the step is 130/50 =
                    // 2.6, times 50/130 = 1 world unit to the right. The camera moves against the
                    // mouse direction.
                    if (StaticInput.InputKeep(GameInput.cameraPan))
                    {
                        currentDragPos = Input.mousePosition;

                        float dragTreshold = 0.1f;

                        Vector3 dragStep = startDragPos - currentDragPos;
                        var dragStepSqrMagnitude = dragStep.sqrMagnitude;
                        dragStep /= PanMouseMultiplier;

                        // Exact matches only; any other level keeps just the division.
                        switch (ZoomLevel)
                        {
                            case 0f:
                                dragStep *= (PanMouseMultiplier / 130f);
                                break;
                            case 1:
                                dragStep *= (PanMouseMultiplier / 260f);
                                break;
                        }
                        
                        // Compared as squared pixels against 0.01, before scaling.
                        if (dragStepSqrMagnitude > dragTreshold * dragTreshold)
                        {
                            isConsumingDraggingAction = true;
                            isDragging = true;
                            SetPos(startDragCameraPos + dragStep, true);
                        }
                    }
                }

                float deadzone = 0.1f;

                //Panning by keyboard buttons
                if (!manual)
                {
                    motion.y = StaticInput.InputAxis(GameInput.cameraUp, true);
                    if (Mathf.Abs(motion.y) > deadzone) manual = true;
                    motion.x = StaticInput.InputAxis(GameInput.cameraRight, false);
                    if (Mathf.Abs(motion.x) > deadzone) manual = true;

                    if (!manual)
                    {
                        if (StaticInput.InputKeep(GameInput.cameraLeft))
                        {
                            motion.x += -1f;
                            manual = true;
                        }

                        if (StaticInput.InputKeep(GameInput.cameraRight))
                        {
                            motion.x += 1f;
                            manual = true;
                        }

                        if (StaticInput.InputKeep(GameInput.cameraUp))
                        {
                            motion.y += 1f;
                            manual = true;
                        }

                        if (StaticInput.InputKeep(GameInput.cameraDown))
                        {
                            motion.y += -1f;
                            manual = true;
                        }
                    }
                }

                //Panning by joystick - right
                if (!manual)
                {
                    var values = StaticInput.InputDualAxis(GameInput.AnalogCameraPan_Joystick);
                    motion.y = values[1];
                    if (Mathf.Abs(motion.y) > deadzone) manual = true;
                    motion.x = values[0];
                    if (Mathf.Abs(motion.x) > deadzone) manual = true;
                }

                //Panning by holding cursor to screen edge, only allowed in non-critical gameplay moments
                if (GConfig.I.panningAtEdges && OConfig.Instance.AllowCameraEdgePanning && !manual &&
                    StaticInput.CurrentInputSystem == InputSystem.Mouse && CanPan && !DConfig.I.disableCameraPan &&
                    !UIUtils.IsOnGUI())
                {
                    viewport = Game.I.MainCamera.ScreenToViewportPoint(Input.mousePosition);
                    motion = Vector3.zero;

                    if (viewport.x > 1 - PanningThreshold)
                        motion.x = 1 * (1 - ((1 - viewport.x) / PanningThreshold));
                    if (viewport.x < PanningThreshold) motion.x = -1 * (1 - ((viewport.x) / PanningThreshold));
                    if (viewport.y > 1 - PanningThreshold)
                        motion.y = 1 * (1 - ((1 - viewport.y) / PanningThreshold));
                    if (viewport.y < PanningThreshold) motion.y = -1 * (1 - ((viewport.y) / PanningThreshold));
                }

                // When zoomed out, each axis stays locked unless its out-panning option is
                // enabled.
                if (IsZoomedOut)
                {
                    if (!GConfig.I.PanOutHorizontal) motion.x = 0;
                    if (!GConfig.I.PanOutVertical) motion.y = 0;
                }

                //Applying panning movement
                if (motion != Vector3.zero && !Game.I.IsInCutscene() && !Game.I.IsPhase(Game.GamePhase.INTRO))
                {
                    _isManual = true;
                    float speed = 1;
                    if (GameVisualElement.CONTINUOUS_ALIGN_TO_VIEW)
                        speed = maxZoomCooldown;
                    SetPos(CameraPos + (motion * (Time.deltaTime * manualControlSpeed * PanSpeed * speed)), true);
                }
            }
        }

        StepManualControl();
    }

    /// <summary>
    /// Targets the negated world position. StopAllCoroutines halts every coroutine on this
    /// component, including a running ZoomCO, before NewZoom starts a fresh one.
    /// </summary>
    public IEnumerator ZoomOutCO(bool manual = false)
    {
        var vectorCamPos = -Game.I.WorldPos;
        InternalZoomOut(vectorCamPos, manual);

        StopAllCoroutines();
        NewZoom();

        yield return WaitForEndOfZoom();
    }

    /// <summary>
    /// Logs only if a zoom was already running on entry, then yields frame by frame until the flag
    /// clears.
    /// </summary>
    private IEnumerator WaitForEndOfZoom()
    {
        bool needsToWait = _isPerformingZoomCO; 
        if (needsToWait && Verbose)
        {
            Debug.LogWarning("Start - Waiting for end of zoom...");
        }

        while (_isPerformingZoomCO)
        {
            yield return null;
        }

        if (needsToWait && Verbose)
            Debug.LogWarning("Stop - Waiting for end of zoom");
    }

    public void ZoomOut(bool manual = false)
    {
        var vectorCamPos = -Game.I.WorldPos;
        InternalZoomOut(vectorCamPos, manual);
        NewZoom();
    }

    /// <summary>
    /// Converts the world point into the offset space by subtracting WorldPos, and keeps the
    /// current zoom state.
    /// </summary>
    public void MoveTo(Vector3 pos, bool manual = false)
    {
        pos -= Game.I.WorldPos;
        InternalZoomIn(pos, manual, moveOnly: true);
        NewZoom(moveOnly: true);
    }

    public void ZoomTo(Vector3 pos, bool manual = false)
    {
        pos -= Game.I.WorldPos;
        InternalZoomIn(pos, manual);
        NewZoom();
    }

    /// <summary>
    /// Unlike ZoomTo, WorldPos is not subtracted here, so pos is used as given. forceMoveOnly keeps
    /// the current size.
    /// </summary>
    public IEnumerator ZoomToCO(Vector3 pos, bool forceMoveOnly = false)
    {
        InternalZoomIn(pos, false, forceMoveOnly);
        NewZoom(forceMoveOnly);

        yield return WaitForEndOfZoom();
    }

    /// <summary>
    /// The target level is clamped so that ZOOM_IN stays ZOOM_IN. Only automatic zooms (not moves)
    /// jump from zoomed out straight to zoomed in.
    /// </summary>
    private void ZoomInRefreshSizes(bool forceToInnerZoomLevel, bool moveOnly = false)
    {
        zoomFrom = CameraPos;
        int from = _zoomedChoice;
        int to = Mathf.Clamp(_zoomedChoice + 1, ZOOM_OUT, ZOOM_IN);
        if (moveOnly) to = from;
        if (from == ZOOM_OUT)
        {
            orthoSizeTo = UnzoomedSize;
            orthoSizeFrom = ZoomedOutSize;
            if (forceToInnerZoomLevel && !moveOnly)
            {
                orthoSizeTo = ZoomedInSize;
                to = ZOOM_IN;
            }
        }
        else if (from == UNZOOM)
        {
            lastUnzoomedPos = zoomFrom;
            orthoSizeTo = ZoomedInSize;
            orthoSizeFrom = UnzoomedSize;
        }
        else
        {
            // Already zoomed in: from and to sizes match, so ZoomCO treats the request as a move.
            orthoSizeFrom = ZoomedInSize;
            orthoSizeTo = orthoSizeFrom;
        }

        _zoomedChoice = to;
    }

    private void InternalZoomIn(Vector3 pos, bool manual = false, bool moveOnly = false)
    {
        upToLimit = false;
        zoomToTr = null;
        zoomTo = pos;
        zoomFrom = CameraPos;
        // Non-manual requests force the inner zoom level.
        ZoomInRefreshSizes(!manual, moveOnly);
        _isManual = manual;
    }

    private void InternalZoomOut(Vector3 pos, bool manual = false)
    {
        upToLimit = false;
        zoomToTr = null;
        zoomTo = pos;
        zoomFrom = CameraPos;
        ZoomOutRefreshSizes();
        _isManual = manual;
    }

    /// <summary>
    /// From unzoomed, sizes go to the zoomed-out size; from zoomed in, they go to the unzoomed
    /// size. The state then drops by one.
    /// </summary>
    private void ZoomOutRefreshSizes()
    {
        zoomFrom = CameraPos;
        int from = _zoomedChoice;
        int to = _zoomedChoice - 1;
        if (from == UNZOOM)
        {
            orthoSizeTo = ZoomedOutSize;
            orthoSizeFrom = UnzoomedSize;
        }
        else if (from == ZOOM_IN)
        {
            orthoSizeTo = UnzoomedSize;
            orthoSizeFrom = ZoomedInSize;
        }

        _zoomedChoice = to;
    }

    public void MoveFollow(Transform tr)
    {
        InternalZoomFollow(tr, moveOnly: true);
        NewZoom(moveOnly: true);
    }

    public void ZoomFollow(Transform tr)
    {
        InternalZoomFollow(tr);
        NewZoom();
    }

    public void StopZoomFollow()
    {
        isZoomFollowing = false;
    }

    public bool IsZoomFollowing => isZoomFollowing;

    /// <summary>
    /// Always forces the inner zoom level unless moveOnly is set. Clearing hasSnapped restarts the
    /// approach, and the running zoom is cancelled before NewZoom replaces it.
    /// </summary>
    private void InternalZoomFollow(Transform tr, bool moveOnly = false)
    {
        upToLimit = false;
        isZoomFollowing = true;
        zoomToTr = tr;
        zoomFrom = CameraPos;
        hasSnapped = false;
        ZoomInRefreshSizes(forceToInnerZoomLevel: true, moveOnly);
        DeleteCurrentZoomCO();
    }

    /// <summary>
    /// Also clears both flags, because a stopped coroutine never reaches its own resets. Without
    /// this, WaitForEndOfZoom would keep waiting.
    /// </summary>
    private void DeleteCurrentZoomCO()
    {
        if (zoomCo != null)
        {
            StopCoroutine(zoomCo);
            zoomCo = null;
            _isPerformingZoomCO = false;
            _isAnimatingZoom = false;
        }
    }

    /// <summary>
    /// Applies the base size immediately, with no animation, and unpauses following.
    /// </summary>
    public void ResetZoomLevel()
    {
        _zoomedChoice = UNZOOM;
        _globalZoomLevel = 0;
        Game.I.cameraResizer.SetOrthoSize(_unzoomedOrthoSize, true);
        PausedFollow = false;
    }

    public void ResetZoom(bool manual = false)
    {
        if (!InternalResetZoom(manual)) return;
        NewZoom();
    }

    /// <summary>
    /// Returns false when already unzoomed, so callers skip NewZoom. Starting from CurrentSize lets
    /// a reset take over smoothly from an animation that is halfway done.
    /// </summary>
    private bool InternalResetZoom(bool manual = false)
    {
        if (IsUnzoomed) return false;

        zoomToTr = null;
        zoomTo = lastUnzoomedPos;
        zoomFrom = CameraPos;
        orthoSizeFrom = CurrentSize;
        orthoSizeTo = UnzoomedSize;
        _zoomedChoice = UNZOOM;
        _isManual = manual;
        DeleteCurrentZoomCO();
        StopZoomFollow();
        return true;
    }

    public IEnumerator MoveFollowCO(Transform tr, bool _upToLimit = false)
    {
        yield return ZoomFollowCO(tr, true, _upToLimit);
    }

    /// <summary>
    /// upToLimit is set after InternalZoomFollow because InternalZoomFollow clears it.
    /// </summary>
    public IEnumerator ZoomFollowCO(Transform tr, bool forceMoveOnly = false, bool _upToLimit = false)
    {
        InternalZoomFollow(tr, forceMoveOnly);
        upToLimit = _upToLimit;
        NewZoom(forceMoveOnly);

        yield return WaitForEndOfZoom();
    }

    /// <summary>
    /// Waits for any running size animation to finish before taking over.
    /// </summary>
    public IEnumerator ResetZoomCO()
    {
        while (_isAnimatingZoom)
        {
            Debug.LogWarning("Still zooming due to other reasons...");
            yield return null;
        }

        if (!InternalResetZoom()) yield break;
        NewZoom();
        yield return WaitForEndOfZoom();
    }

    /// <summary>
    /// Only one ZoomCO runs at a time; each new request cancels the previous one.
    /// </summary>
    private void NewZoom(bool moveOnly = false)
    {
        DeleteCurrentZoomCO();
        zoomCo = StartCoroutine(ZoomCO(moveOnly));
    }

    private IEnumerator ZoomCO(bool moveOnly)
    {
        _isPerformingZoomCO = true;
        if (Verbose)
            Debug.Log("ZoomCO ---- START");
        // Pure moves happen when requested, or when already zoomed in with unchanged sizes, as
        // ZoomInRefreshSizes produces from ZOOM_IN.
        bool move = moveOnly ||
                    (IsZoomedIn && Math.Abs(orthoSizeFrom - orthoSizeTo) < 0.0001f);
        // True when the target size is the same or smaller, which means zooming in.
        var isZoomingMore = orthoSizeTo <= orthoSizeFrom;
        // Decides whether the zoom level is written as a positive or a negative value.
        bool isInZoomInZone = Math.Abs(orthoSizeFrom - ZoomedInSize) < 0.01f ||
                              Math.Abs(orthoSizeTo - ZoomedInSize) < 0.01f;

        if (move)
        {
            if (Verbose) Debug.Log($"ZoomCO ---- We are just moving! Do not zoom!");
            yield return MoveCO();
            _isPerformingZoomCO = false;
            yield break;
        }
        
        _isAnimatingZoom = true;

        Vector3 start = zoomFrom;
        Vector3 end = zoomTo;
        end.z = start.z;

        float t = 0;
        // Manual requests use their own period; UltraFastPassTurn shortens every animation to 0.1
        // s.
        var period = GConfig.I.zoomCameraAutomaticPeriod;
        if (_isManual)
            period = GConfig.I.zoomCameraManualPeriod;
        if (TConfig.I.UltraFastPassTurn)
            period = 0.1f;

        float startSize = CurrentSize;
        float endSize = orthoSizeTo;

        //Calculating "t" from ortho size
        float startT_FromOrtho = 0;
        if (_zoomedChoice == ZOOM_IN)
            startT_FromOrtho = Mathf.InverseLerp(ZoomedInSize, UnzoomedSize, CurrentSize);
        else startT_FromOrtho = Mathf.InverseLerp(UnzoomedSize, ZoomedOutSize, CurrentSize);
        startT_FromOrtho = isZoomingMore ? 1f - startT_FromOrtho : startT_FromOrtho;

        t = startT_FromOrtho;

        if (Verbose)
            Debug.Log(
                $"ZoomCO ---- ZOOMING {period} FROM {zoomFrom} TO {zoomTo} ortho size: {startSize} -> {endSize}\n" +
                $"Follow tr? {(zoomToTr != null ? zoomToTr.name : "NO")} to pos: {(zoomToTr != null ? zoomToTr.position : end)}");

        while (t < 1f)
        {
            // Yields first, so the first change appears on the next frame; a follow target is
            // re-read each frame.
            yield return null;
            if (zoomToTr)
            {
                end = zoomToTr.position - Game.I.WorldPos;
                end.z = start.z;
            }

            t += Time.deltaTime / period;
            // When zooming out, time runs backwards and the curve results are flipped back, so
            // zooming out plays the same curves mirrored.
            var truet = isZoomingMore ? t : 1f - t;

            float newOrtho;
            Vector3 newPos = Vector3.zero;

            // Scales time by the ratio of the zoom period to the movement period, so the position
            // and the size can finish at different moments.
            float tpos = truet * period / GConfig.I.zoomMovementPeriod;
            float evaluated = GConfig.I.moveZoomCurve.Evaluate(tpos);
            float evaluated_final = isZoomingMore ? evaluated : 1f - evaluated;
            newPos = Vector3.Lerp(start, end, evaluated_final);

            // Position changes only while AllowZoomAndPan is set; the final SetPos after the loop
            // runs either way.
            if (AllowZoomAndPan) SetPos(newPos, true);

            float tfinal;

            if (DiscreteZoom)
                tfinal = Mathf.RoundToInt(DiscreteZoomPhases * truet) / (DiscreteZoomPhases * 1f);
            else tfinal = truet;

            tfinal = GConfig.I.zoomCurve.Evaluate(tfinal);
            tfinal = isZoomingMore ? tfinal : 1f - tfinal;
            
            newOrtho = Mathf.Lerp(startSize, endSize, tfinal);
            Game.I.cameraResizer.SetOrthoSize(newOrtho, false);

            if (isInZoomInZone)
            {
                _globalZoomLevel = Mathf.InverseLerp(UnzoomedSize, ZoomedInSize, newOrtho);
            }
            else
            {
                _globalZoomLevel = -Mathf.InverseLerp(UnzoomedSize, ZoomedOutSize, newOrtho);
            }
        }

        if (Verbose)
            Debug.Log("ZoomCO ---- Zooming end");
        // Places the camera at the target without the moving flag once the loop finishes.
        SetPos(end);

        if (isZoomingMore && UPDATE_UNZOOMED_ALWAYS)
        {
            lastUnzoomedPos = end;
        }

        _isAnimatingZoom = false;
        _isPerformingZoomCO = false;
    }

    private float CurrentSize => Game.I.cameraResizer.GetOrthoSize();

    /// <summary>
    /// Moves at constant size using its own period and curve. t can pass 1 on the last frame before
    /// the final SetPos lands on the target exactly.
    /// </summary>
    private IEnumerator MoveCO()
    {
        Vector3 start = zoomFrom;
        Vector3 end = zoomTo;
        float period = GConfig.I.zoomedInMovementPeriod;

        float t = 0;

        while (t < 1f)
        {
            yield return null;
            if (zoomToTr)
            {
                end = zoomToTr.position - Game.I.WorldPos;
                end.z = start.z;
            }

            t += Time.deltaTime / period;
            Vector3 newPos = Vector3.zero;

            float tfinal = GConfig.I.zoomedInMoveCurve.Evaluate(t);
            newPos = Vector3.Lerp(start, end, tfinal);

            if (AllowZoomAndPan) SetPos(newPos, true);
        }

        SetPos(end);

        if (UPDATE_UNZOOMED_ALWAYS)
        {
            lastUnzoomedPos = end;
        }
    }
    public void LateUpdate()
    {
        if (UPDATE_UNZOOMED_ALWAYS)
        {
            lastUnzoomedPos = CameraPos;
        }
        // Only with a controller focusing the grid while the focus is lerping: a cursor inside the
        // 210/160 px horizontal or 130 px vertical margins pulls the camera toward the hovered
        // terrain, capped at 0.3 of the distance.
        if (StaticInput.IsFocusingOnGrid && 
            !isZoomFollowing && 
            StaticInput.CurrentInputSystem == InputSystem.Controller &&
            InputFocusGroup<MapTerrain>.isLerping &&
            InputFocusGroupNonGeneric.manualFocus)
        {
            Vector3 cursorScreenPos = UIUtils.CursorScreenPos;
            int treshX1 = 210;
            int treshX2 = 160;
            int treshY2 = 130;
            int treshY1 = 130;
            if (cursorScreenPos.x > Screen.width - treshX2 ||
               cursorScreenPos.x < treshX1 ||
               cursorScreenPos.y > Screen.height - treshY1 ||
               cursorScreenPos.y < treshY2)
            {
                if(Game.I.BuildingPlacementHandler.hoveredTerrain != null)
                    FollowStep(Game.I.BuildingPlacementHandler.hoveredTerrain.tr, 0.3f);
            }   
        }


        if (!isZoomFollowing) return;
        if (zoomToTr == null) return;
        FollowStep();
    }

    /// <summary>
    /// Does nothing during a size animation or while paused. An explicit target clears hasSnapped,
    /// so the lock only applies to zoomToTr.
    /// </summary>
    private void FollowStep(Transform targetTransform = null, float distanceMultiplier = 1f)
    {
        if (_isAnimatingZoom)
            return;

        if (PausedFollow)
            return;

        Vector3 initialPos = Vector3.zero;
        if (targetTransform == null)
            targetTransform = zoomToTr;
        else
            hasSnapped = false;

        // The distance is measured from initialPos, the zero vector, to the target.
        var sqrMagnitude = Vector2.SqrMagnitude(initialPos - targetTransform.position);
        if (hasSnapped || sqrMagnitude < zoomFollowMagnetThreshold * zoomFollowMagnetThreshold)
        {
            hasSnapped = true;
            SetPos(targetTransform.position - Game.I.WorldPos, true); // Close enough to snap
            return;
        }

        float treshold = fastFollowDistance - zoomFollowMagnetThreshold;
        // Example: with a magnet of 0.1, a fast distance of 2 and a squared distance of 4, (4 -
        // 0.01)/1.9 ≈ 2.1, which the clamp to [2, 10] keeps at 2.1 units per second.
        float speed = Mathf.Clamp(
            (sqrMagnitude - zoomFollowMagnetThreshold * zoomFollowMagnetThreshold) / treshold, minFollowSpeed,
            maxFollowSpeed);

        Vector3 dir = (targetTransform.position - initialPos);
        float maxDistanceToUse = dir.magnitude * distanceMultiplier;
        dir.Normalize();
        // Each step is capped at the distance times the multiplier.
        Vector3 newPos = CameraPos + dir * Mathf.Min(speed * Time.deltaTime, maxDistanceToUse);
        SetPos(newPos, true);
    }

    public override void SetPos(Vector3 p, bool moving = false)
    {
        // Example: with ZoomScale 2 when fully zoomed in, scaleMul is 2, so a limit of 10 around
        // centre 0 allows ±20; when unzoomed, 1.5 allows ±15.
        if (_isManual || upToLimit)
        {
            float scaleMul = 1f + 0.5f * ZoomScale;
            Vector2Int center = ViewCenter;
            p.x = Mathf.Clamp(p.x, -CameraZoomedLimitX * scaleMul + center.x, CameraZoomedLimitX * scaleMul + center.x);
            p.y = Mathf.Clamp(p.y, -CameraZoomedLimitY * scaleMul + center.y, CameraZoomedLimitY * scaleMul + center.y);
        }

        // Writes the negated position, keeping the world z.
        Vector3 v = new Vector3(-p.x, -p.y, Game.I.WorldPos.z);

        if (PixelPerfectPosition)
        {
            pixelTransform.SetPos(v, moving);
        }
        else
        {
            transform.position = v;
        }
    }

    /// <summary>
    /// Chooses whether SetPos writes through the PixelTransform and whether CameraPos reads its
    /// smoothed position.
    /// </summary>
    public bool PixelPerfectPosition = true;

    /// <summary>
    /// Undoes the negation that SetPos applies, giving back camera-space coordinates.
    /// </summary>
    private Vector3 CameraPos
    {
        get
        {
            Vector3 v = PixelPerfectPosition
                ? pixelTransform.smoothPos
                : tr.position;
            v.x *= -1f;
            v.y *= -1f;
            return v;
        }
    }

    private bool _manualControl;

    public void EnableManualControl()
    {
        _manualControl = true;
    }

    /// <summary>
    /// With ZoomAtCursor, the cursor offset from the screen centre is halved, so the target lies
    /// midway. Example: on 1920x1080, a cursor at (1920, 540) becomes (1440, 540).
    /// </summary>
    private void ManualZoomIn()
    {
        zoomCooldown = maxZoomCooldown;
        var cursorScreenPos = UIUtils.CursorScreenPos;
        
        if (ZoomAtCursor)
        {
            cursorScreenPos -= new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
            cursorScreenPos /= 2f;
            cursorScreenPos += new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        }

        Vector3 worldPoint = Game.I.MainCamera.ScreenToWorldPoint(cursorScreenPos);
        ZoomTo(worldPoint, manual: true);

        // Menus are hidden on manual zoom in only when zoomed-in gameplay is disallowed; reset and
        // zoom out show them again.
        if (ShouldHideMenusOnManualZoom)
        {
            Game.I.HideFrontMenus(false, true);
        }
    }

    public void ManualResetZoom()
    {
        zoomCooldown = maxZoomCooldown;
        ResetZoom(manual: true);
        if (ShouldHideMenusOnManualZoom)
        {
            Game.I.ShowFrontMenus();
        }
    }

    public void ManualZoomOut()
    {
        zoomCooldown = maxZoomCooldown;
        ZoomOut(manual: true);

        if (ShouldHideMenusOnManualZoom)
        {
            Game.I.ShowFrontMenus();
        }
    }

    public void StepManualControl()
    {
    }

    public bool PausedFollow { get; set; }

    /// <summary>
    /// Clearing hasSnapped makes a resumed follow approach the target again instead of staying
    /// locked to it.
    /// </summary>
    public void PauseFollowing()
    {
        PausedFollow = true;
        hasSnapped = false;
    }
}

/// <summary>
/// Maps an integer option range onto a value between 0 and 1 and back.
/// </summary>
public class FloatOption
{
    private float value;
    private int min;
    private int max;

    public float Value => value;
    public Action onSet;

    public void SetOption(int option)
    {
        // Example: with min 1 and max 9, option 5 gives 4/8 = 0.5, then onSet is raised through
        // Trigger.
        value = (option - min) / (float)(max - min);
        onSet.Trigger();
    }

    public int GetOption()
    {
        // Truncates toward zero; for example, 0.5 gives 0.5*8 + 1 = 5.
        return (int)(value * (max - min) + min);
    }

    public FloatOption(int min, int max)
    {
        this.min = min;
        this.max = max;
    }
}
