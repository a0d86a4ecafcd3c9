/*
 * Plays a SpriteSwapAnimation's frames onto its own SpriteRenderer or Image through a
 * SpriteHolder, taking animation data from a SpriteSwapAnimator rather than running those
 * components. Play resolves a name or AnimChoice through the animator's dictionaries, swaps
 * CurrentAnim and enables it. An enabled animation with usePlayTime is registered with
 * SyncAnimationsHandler under its animSpeed. Frames arrive through TickNextFrame or UpdateFrame,
 * which writes the sprite and notifies onAnimationSwapList. Initialise must run first, because
 * Play reads Animator and UpdateFrame reads SpriteHolder.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using Cat;
using Debug = UnityEngine.Debug;

public class AnimCursor : IAnimation {

	public static bool VERBOSE = false;

	public SpriteSwapAnimator Animator;
	public Ref<SpriteSwapAnimation> CurrentAnim;
	/// <summary>
	/// -1 after Initialise means nothing has been drawn yet, which RefreshSwap checks for.
	/// </summary>
	public int lastFrameIndex = 0;
	public Action<AnimChoice, int> onAnimationSwap;

	public List<PipDetailAnimation> onAnimationSwapList = new List<PipDetailAnimation>();

	public SpriteHolder SpriteHolder;

	public float speedUp = 1;

	private bool isAnimationEnabled;

	public void Initialise(SpriteRenderer sr, SpriteSwapAnimator animator) {
		this.Animator = animator;
		animator.Initialise();
		this.SpriteHolder = new SRHolder(sr);
		DisableAnimation();
		// Clearing CurrentAnim keeps the next Play from unregistering an animation this cursor
		// never registered.
		CurrentAnim = default(Ref<SpriteSwapAnimation>);
		lastFrameIndex = -1;
	}
	public void Initialise(Image image, SpriteSwapAnimator animator) {
		DisableAnimation();

		this.Animator = animator;
		animator.Initialise();
		this.SpriteHolder = new ImageHolder(image);
		CurrentAnim = default(Ref<SpriteSwapAnimation>);
		lastFrameIndex = -1;
	}

	public bool IsPlaying(string animName) {
		return CurrentAnim.isSet && CurrentAnim.reference.animationName == animName;
	}

	public void StopAllAnimations() {
		if (CurrentAnim.isSet) {
			DisableAnimation();
		}
	}

	public void Play(string animName, bool stopFrame = false, int stopFrameIndex = 0, bool instantChange = false) {
		SpriteSwapAnimation anim;
		if (!Animator.animationsDict.TryGetValue(animName, out anim)) {
			if (VERBOSE) {
				Debug.LogWarning("NO ANIMNAME OF NAME " + animName + " FOR " + Animator.name);
			}
			return;
		}
		this.Play(anim, stopFrame, stopFrameIndex, instantChange);
	}

	public void Play(AnimChoice anim, bool stopFrame = false, int stopFrameIndex = 0, bool instantChange = false) {
		SpriteSwapAnimation swapAnim;
		if (!Animator.animchoiceDict.TryGetValue(anim, out swapAnim)) {
			if (VERBOSE) {
				Debug.LogWarning(string.Format("NO ANIMNAME OF ENUM {0} FOR {1}", anim, Animator.name));
			}
			return;
		}
		this.Play(swapAnim, stopFrame, stopFrameIndex, instantChange);
	}

	public void Play(SpriteSwapAnimation anim, bool stopFrame = false, int stopFrameIndex = 0, bool instantChange = false) {
		if (VERBOSE) {
			Debug.Log(Animator.name + " anim: " + anim.name + (stopFrame ? "stop" : ""));
		}
		// Order matters here: the old animation is disabled while CurrentAnim still points at it,
		// so StopPlayAnimation unregisters with the old animSpeed, not the new one.
		if (CurrentAnim.isSet) {
			DisableAnimation();
		}
		CurrentAnim.Set(anim);

		// With stopFrame the animation ends frozen: the frame is drawn, EnableAnimation may
		// register it, then the second DisableAnimation below unregisters it and redraws
		// stopFrameIndex.
		if (stopFrame) {
			DisableAnimation();
			UpdateFrame(stopFrameIndex);
		}
		EnableAnimation();
		if (instantChange) {
			UpdateFrame(stopFrameIndex);
		}
		if (stopFrame) {
			DisableAnimation();
			UpdateFrame(stopFrameIndex);
		}
	}

	public void EnableAnimation() {
		if (isAnimationEnabled) {
			return;
		}
		isAnimationEnabled = true;
		if (VERBOSE) {
			Debug.Log(CurrentAnim.reference.animationName + " in animator " + CurrentAnim.reference.animator.reference.name + " ANIM enable");
		}
		// A stopWhenInvisible animation is never registered by the cursor, since this class has no
		// visibility callbacks; it changes only through direct UpdateFrame calls.
		if (!CurrentAnim.reference.stopWhenInvisible) {
			StartPlayAnimation();
		}
		else {
			StopPlayAnimation();
		}
	}

	public void DisableAnimation() {
		if (!isAnimationEnabled) {
			return;
		}
		isAnimationEnabled = false;
		StopPlayAnimation();
	}


	bool hasFirstSwitched = false;
	public Action onFirstAnimSwitch;

	void StartPlayAnimation() {
		if (VERBOSE) {
			Debug.Log("Animation start play for " + CurrentAnim.reference.name);
		}
		if (CurrentAnim.reference.usePlayTime) {
			SyncAnimationsHandler.I.RegisterAnim(this, CurrentAnim.reference.animSpeed);
		}
		// Reset so that the next UpdateFrame can raise onFirstAnimSwitch again.
		hasFirstSwitched = false;
	}

	void StopPlayAnimation() {
		if (VERBOSE) {
			if (!CurrentAnim.isSet) {
				Debug.Log("Animation stop play without current anim set");
				return;
			}
			else {
				Debug.Log("Animation stop play for " + CurrentAnim.reference.name);
			}
		}
		// Guarded by isSet because DisableAnimation can run from Initialise before any animation
		// is chosen.
		if (CurrentAnim.isSet && CurrentAnim.reference.usePlayTime) {
			SyncAnimationsHandler.I.UnregisterAnim(this,CurrentAnim.reference.animSpeed);
		}
	}

	public void UpdateFrame(int frameIndex) {
		try {
			bool first = !hasFirstSwitched;
			
			if (!hasFirstSwitched)
			{
				if (onFirstAnimSwitch != null)
				{
					onFirstAnimSwitch.Trigger();
					hasFirstSwitched = true;
				}
			}

			// hasFirstSwitched flips only once a callback exists, so until then every call
			// redraws; after that, an unchanged index skips both the sprite write and the
			// listeners.
			if (first || !this.lastFrameIndex.Equals(frameIndex)) {
				lastFrameIndex = frameIndex;
			
				SpriteHolder.SetSprite(CurrentAnim.reference.frames[frameIndex]);
				
				foreach (var animSwap in onAnimationSwapList) {
					animSwap.HandleSpriteSwap(CurrentAnim.reference.animChoice, frameIndex);
				}
			}
		}
		catch (Exception e) {
			Cat.Debug.LogError("WRONG SPRITE SWAP " + e.ToString());
			StopPlayAnimation();
		}
	}

	private float tmpFrameIndex = 0;

	public void TickNextFrame(float time, int sharedFrameIndex) {
		if(CurrentAnim.reference.sharesFrameIndex){
			TickSharedFrame(sharedFrameIndex);
			return;
		}
		// Fractional steps accumulate: with 4 frames and tickSpeed 1.5 the values go 1.5, 3.0,
		// then 4.5 wrapped to 0.5, giving frames 1, 3, 0.
		tmpFrameIndex += CurrentAnim.reference.tickSpeed;
		if(tmpFrameIndex >= CurrentAnim.reference.frames.Length){
			tmpFrameIndex %= CurrentAnim.reference.frames.Length;
		}
		int frameIndex = Mathf.FloorToInt(tmpFrameIndex);
		if(frameIndex >= CurrentAnim.reference.frames.Length){
			frameIndex = 0;
		}
		UpdateFrame(frameIndex);
		
	}
	
	public float GetTimer(float t){
		// speedUp scales only the time handed to the animation's own GetTimer.
		return CurrentAnim.reference.GetTimer(t*speedUp);
	}

	void TickSharedFrame(int frameIndex) {
		// Wraps a counter shared across animations into this one's length; for example, 7 with 3
		// frames gives frame 1.
		frameIndex %= CurrentAnim.reference.frames.Length;
		UpdateFrame(frameIndex);
	}


	/// <summary>
	/// Re-sends the last drawn frame to listeners without touching the sprite.
	/// </summary>
	public void RefreshSwap() {
		if (CurrentAnim.isNull) {
			return;
		}
		if (lastFrameIndex == -1) {
			return;
		}
		foreach (var animSwap in onAnimationSwapList) {
			animSwap.HandleSpriteSwap(CurrentAnim.reference.animChoice, lastFrameIndex);
		}
	}
}
