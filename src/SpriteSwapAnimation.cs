/*
 * Cycles an array of sprites onto the SpriteRenderer or Image found on this object or its parent.
 * With usePlayTime the animation is registered with SyncAnimationsHandler and the component stays
 * disabled; otherwise the component is enabled and Update advances its own timer.
 * isAnimationEnabled records that playback is wanted and isAnimationPlaying that it is actually
 * running, so the visibility callbacks can pause and resume without losing the request. A sprite
 * change raises onAnimationSwap and the owning SpriteSwapAnimator's delegate. SRHolder adapts a
 * SpriteRenderer to SpriteHolder.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SpriteSwapAnimation : MonoBehaviour, IAnimation {
    public enum AnimSpeed {
        /// <summary>
        /// custom has no case in Initialise, so it keeps the serialized framesPerSecond.
        /// </summary>
        basic, fast, fastest, custom = 10
    }

    [Header("Debug")]
    public bool VERBOSE;

    [Header("Parameters")]
    public string animationName;
    public AnimChoice animChoice = AnimChoice.NONE;
    public Sprite[] frames;
    public int frameStartDelay;
    public bool randomizeStartDelay;
    public AnimSpeed animSpeed;
    public float framesPerSecond = 10;
    public int pauseFrames;
    public bool usePlayTime;
    public bool stopWhenInvisible;
    public bool automaticallyStart;
    public bool sharesFrameIndex;

    private SpriteHolder holder;

    private float FPS => framesPerSecond * speedUp;

    private SpriteRenderer spriteRenderer;
    private Image imageUI;

    private bool isAnimationEnabled;
    private bool isAnimationPlaying;

    [NonSerialized]
    private bool isInitialised;

    public float speedUp = 1;
    public float tickSpeed = 1;
    private float timer;

    public event Action<AnimChoice, int> onAnimationSwap;

    /// <summary>
    /// Positions past the last frame are pause time: with 4 frames and 2 pauseFrames the timer runs
    /// from 0 up to 6, and TickAnim holds frame 3 through the pause.
    /// </summary>
    public int TotalLength => frames.Length + pauseFrames;

    public Ref<SpriteSwapAnimator> animator;

    private Ref<GameObject> cachedGO;
    string TMP_CACHED_GO_NAME = "";
    float tmpFrameIndex;

    bool loggedDestroyed;

    public bool IsFrameStopped() {
        return !isAnimationEnabled;
    }

    void Start() {
        // Cached so that TickNextFrame can later spot a destroyed object and log its name.
        cachedGO.Set(this.gameObject);
        TMP_CACHED_GO_NAME = gameObject.name;
        // Skipped when EnableAnimation already ran, since that calls Initialise.
        if (automaticallyStart && !isInitialised) {
            EnableAnimation();
        }
    }

    void OnDestroy(){
        if (usePlayTime){
            SyncAnimationsHandler.I.UnregisterAnim(this, animSpeed);
        }
    }

    private void Initialise() {
        if (isInitialised) {
            return;
        }
        isInitialised = true;
        if (VERBOSE) {
            Debug.Log(this.name+" ANIM initialise");
        }
        spriteRenderer = GetComponent<SpriteRenderer>();
        if (spriteRenderer == null && transform.parent != null) {
            spriteRenderer = transform.parent.gameObject.GetComponent<SpriteRenderer>();
        }
        if (spriteRenderer == null) {
            imageUI = GetComponent<Image>();
            if (imageUI == null) {
                imageUI = transform.parent.gameObject.GetComponent<Image>();
            }
        }
        if (randomizeStartDelay) {
            // The timer starts at the random delay, so self-ticked copies of one animation do not
            // move in step.
            frameStartDelay = CRandom.I.Int(frames.Length);
            timer = frameStartDelay;
        }

        // A delay of 0 gives -1, the value RefreshSwap treats as nothing drawn yet.
        lastFrameIndex = frameStartDelay - 1;

        // Without a GConfig the speed preset is ignored and a fixed 4 fps is used.
        if (GConfig.I == null) {
            framesPerSecond = 4;
            return;
        }
        switch (animSpeed) {
            case AnimSpeed.basic:
                framesPerSecond = GConfig.I.basicAnimationFps;
                break;
            case AnimSpeed.fast:
                framesPerSecond = GConfig.I.fastAnimationFps;
                break;
            case AnimSpeed.fastest:
                framesPerSecond = GConfig.I.fastestAnimationFps;
                break;
        }
    }

    public void CheckAnimChoice(){
        if(animChoice == AnimChoice.NONE)
        {
            // Only an unset choice is filled from animationName, so a value set in the inspector
            // wins.
            EnumUtils.TryParseSilent<AnimChoice>(animationName, out animChoice);
        }
    }

    void OnBecameVisible() {
        if (VERBOSE) {
            Debug.Log(this.name + " ANIM became visible");
        }
        // Resumes any enabled animation that was paused; pausing happens only with
        // stopWhenInvisible.
        if (isAnimationEnabled && !isAnimationPlaying) {
            StartPlayAnimation();
        }
    }

    void OnBecameInvisible() {
        if (VERBOSE) {
            Debug.Log(this.name + " ANIM became invisible");
        }
        if (isAnimationEnabled && isAnimationPlaying && stopWhenInvisible) {
            StopPlayAnimation();
        }
    }

    public void EnableAnim(bool choice) {
        if (choice) {
            EnableAnimation();
        }
        else {
            DisableAnimation();
        }
    }

    [ContextMenu("EnableAnimation")]
    public void EnableAnimation() {
        if (isAnimationEnabled) {
            return;
        }

        Initialise();

        if (VERBOSE) {
            Debug.Log(this.name + " ANIM enable");
        }
        isAnimationEnabled = true;
        // An enabled but invisible animation waits for OnBecameVisible. The final else is reached
        // only with stopWhenInvisible set and neither renderer nor Image found, which leaves it
        // enabled but not playing.
        if (stopWhenInvisible && spriteRenderer != null && !spriteRenderer.isVisible) {
            StopPlayAnimation();
        }
        else if (!stopWhenInvisible || imageUI != null || spriteRenderer != null) {
            StartPlayAnimation();
        }
        else {
            StopPlayAnimation();
        }
    }

    public void DisableAnimation() {
        // The component is switched off even when the animation is already disabled, so Update
        // stops self-ticking.
        if (this.enabled) {
            this.enabled = false;
        }
        if (!isAnimationEnabled) {
            return;
        }
        isAnimationEnabled = false;
        StopPlayAnimation();
    }

    bool hasFirstSwitched = false;
	public Action onFirstSwitch;

    void StartPlayAnimation() {
        if (isAnimationPlaying) {
            return;
        }
        hasFirstSwitched = false;
        isAnimationPlaying = true;
        if (VERBOSE) {
            Debug.Log("Animation start play for "+name);
        }
        // Without the handler, isAnimationPlaying stays true and the component is enabled. Update
        // then self-ticks animations without usePlayTime and switches usePlayTime ones back off.
        if(SyncAnimationsHandler.I == null)
        {
            Debug.LogError("Trying to start animation for "+gameObject+" but SyncHandler is not ready yet");
            this.enabled = true;
            return;
        }
        if (usePlayTime) {
            SyncAnimationsHandler.I.RegisterAnim(this, animSpeed);
        }
        else {
            this.enabled = true;
        }
    }

    void StopPlayAnimation() {
        if (!isAnimationPlaying) {
            return;
        }
        isAnimationPlaying = false;
        hasFirstSwitched = false;
        if (usePlayTime) {
            SyncAnimationsHandler.I.UnregisterAnim(this, animSpeed);
        }
        else {
            this.enabled = false;
        }
    }

    void Update() {
        // usePlayTime animations are driven only through the handler, so the component turns
        // itself off.
        if (usePlayTime) {
            this.enabled = false;
            return;
        }
        SelfTick();
    }

    void SelfTick() {
        // FPS includes speedUp; for example, 10 fps and a 0.05 s frame add 0.5, wrapping at
        // TotalLength.
        timer = (timer + Time.deltaTime * FPS) % TotalLength;
        TickAnim(timer);
    }

    public float GetTimer(float t) {
        // Base fps times t plus an FPS offset, wrapped: t 1, 10 fps, speedUp 1 and TotalLength 6
        // give (10 + 10) % 6 = 2.
        return (t * framesPerSecond + FPS) % TotalLength;
    }

    public void TickAnim(float t) {
        // The cast truncates, and the clamp holds the last frame during pause time.
        int frameIndex  = (int)Mathf.Clamp(t, 0, frames.Length - 1);
        UpdateFrame(frameIndex);
        if (VERBOSE) {
            Debug.Log(string.Format("{0} Playing animation at timer {1}: frame {2}", this.name, t, frameIndex));
        }
    }

    void TickSharedFrame(int frameIndex) {
        frameIndex %= frames.Length;
        UpdateFrame(frameIndex);
    }

    private int lastFrameIndex = -1;

    public void TickNextFrame(float time, int sharedFrameIndex) {
        if(!cachedGO.isSet){
            cachedGO.Set(this.gameObject);        
        }
        // Unity's null comparison is true once the cached object is destroyed; the error is logged
        // only once.
        if(cachedGO.reference == null) {
            if(!loggedDestroyed){
                Debug.LogError("NULL ANIM FOR DESTROYED NAMED \'"+TMP_CACHED_GO_NAME+"\'");
                loggedDestroyed = true;
            }
            return;
        }
        if(!cachedGO.reference.activeInHierarchy){
            return;
        }
        if(!isAnimationEnabled){
            return;
        }
        if(sharesFrameIndex){
            TickSharedFrame(sharedFrameIndex);
            return;
        }
        // tickSpeed accumulates and wraps at frames.Length, and FloorToInt picks the frame, the
        // same stepping AnimCursor uses.
        tmpFrameIndex += tickSpeed;
        if(tmpFrameIndex >= frames.Length){
            tmpFrameIndex %= frames.Length;
        }
        int frameIndex  = Mathf.FloorToInt(tmpFrameIndex);
        if(frameIndex >= frames.Length){
            frameIndex = 0;
        }
        UpdateFrame(frameIndex);
    }

    public void UpdateFrame(int frameIndex) {
        if (frameIndex == -1) {
            Debug.LogError("FRAME IS -1 WRONG");
        }
        if(!hasFirstSwitched)
        {
            hasFirstSwitched = true;
            onFirstSwitch?.Trigger();
        }
        lastFrameIndex = frameIndex;
        if (spriteRenderer != null) {
            Sprite oldSprite = spriteRenderer.sprite;
            spriteRenderer.sprite = frames[frameIndex];
            // Listeners fire only when the sprite actually changes, so repeating a frame stays
            // silent, as do two indices that hold the same sprite.
            if (spriteRenderer.sprite != oldSprite) {
                onAnimationSwap?.Invoke(animChoice, frameIndex);
                if(animator.isSet){
                    animator.reference.onAnimationSwap?.Invoke(animChoice, frameIndex);
                }
            }
        }
        else if (imageUI != null && frameIndex < frames.Length) {
            Sprite oldSprite = imageUI.sprite;
            imageUI.sprite = frames[frameIndex];
            if (imageUI.sprite != oldSprite) {
                onAnimationSwap?.Invoke(animChoice, frameIndex);
                if(animator.isSet){
                    animator.reference.onAnimationSwap?.Invoke(animChoice, frameIndex);
                }
            }
        }
    }

    /// <summary>
    /// Re-sends the last frame index to both listeners without changing the sprite.
    /// </summary>
    public void RefreshSwap() {
        if (lastFrameIndex == -1) {
            return;
        }
        onAnimationSwap?.Invoke(animChoice, lastFrameIndex);
        if(animator.isSet){
            animator.reference.onAnimationSwap?.Invoke(animChoice, lastFrameIndex);
        }
    }
}

[Serializable]
public class SRHolder : SpriteHolder
{
    public SpriteRenderer sr;

    public SRHolder(SpriteRenderer sr)
    {
        this.sr = sr;
    }

    public override void SetSprite(Sprite sprite){
        sr.sprite = sprite;
    }

    public override Sprite GetSprite(){
        // Returns null when no renderer is held rather than reading through it.
        if(sr == null){
            return null;
        }
        else{
            return sr.sprite;
        }
    }
}
