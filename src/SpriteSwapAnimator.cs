/*
 * Groups the SpriteSwapAnimation components on its GameObject, and Play keeps at most one of them
 * running. Initialise runs once, lazily from Play: it indexes the components by animationName and
 * AnimChoice, points each one's animator back here, and shares one callback so that each first
 * frame switch reaches onFirstAnimSwitch. Play by AnimChoice turns the choice into a name and
 * defers to Play by name, which stops all components before enabling the chosen one. Regenerate,
 * an editor context menu command, rebuilds the components from sprites in Resources.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpriteSwapAnimator : MonoBehaviour {

    public bool VERBOSE;

    public SpriteSwapAnimation[] animations;
    public SpriteRenderer renderer;
    public Image imageUI;

    /// <summary>
    /// A static cache shared by all animators, so each AnimChoice is converted to text once.
    /// </summary>
    private static Dictionary<AnimChoice, string> animchoiceToString = new Dictionary<AnimChoice, string>();

    public Dictionary<string, SpriteSwapAnimation> animationsDict;
    public Dictionary<AnimChoice, SpriteSwapAnimation> animchoiceDict;

    private SpriteSwapAnimation currentAnimation;
    [NonSerialized]
    private bool _initialised = false;

    public Action<AnimChoice, int> onAnimationSwap;
    public Action onFirstAnimSwitch;


    public void Initialise(bool skipAnimChoiceCheck = false) {
        if(_initialised){
            return;
        }
        _initialised = true;
        animationsDict = new Dictionary<string, SpriteSwapAnimation>();
        animchoiceDict = new Dictionary<AnimChoice, SpriteSwapAnimation>();
        animations = gameObject.GetComponents<SpriteSwapAnimation>();
        var firstSwitchCb = new Action(HandleOnFirstSwitch);
        
        for (int i = 0; i < animations.Length; i++) {
            var anim = animations[i];
            if(!skipAnimChoiceCheck){
                anim.CheckAnimChoice();
            }
            // Duplicate names or choices overwrite earlier entries, so the last component wins.
            animationsDict[anim.animationName] = anim;
            animationsDict[anim.animationName].animator.Set(this);
            animchoiceDict[anim.animChoice] = anim;
            // All components start disabled; nothing plays until Play picks one.
            anim.DisableAnimation();
            anim.onFirstSwitch = firstSwitchCb;
        }
        currentAnimation = null;
    }

    public bool IsPlaying(string animName) {
        return currentAnimation != null && currentAnimation.animationName == animName;
    }

    public void StopAllAnimations() {
        for (int i = 0; i < animations.Length; i++) {
            animations[i].DisableAnimation();
        }
    }

    public SpriteSwapAnimation Current {
        get {
            return currentAnimation;
        }
    }

    public void HandleOnFirstSwitch(){
        onFirstAnimSwitch.Trigger();
    }

    public void Play(AnimChoice anim, bool stopFrame = false, int stopFrameIndex = 0, bool instantChange = false) {
        Initialise();

        // Unknown choices fall back to Generic. The lookup is then by name, so it only finds an
        // animation whose animationName equals the enum name.
        if(!animchoiceDict.ContainsKey(anim)){
            anim = AnimChoice.Generic;
        }

        string animName;
        if(!animchoiceToString.TryGetValue(anim, out animName)){
            animchoiceToString.Add(anim, anim.ToString());
            animName = animchoiceToString[anim];
        }
        Play(animName, stopFrame, stopFrameIndex, instantChange);
    }

    public void Play(string animName, bool stopFrame = false, int stopFrameIndex = 0, bool instantChange = false, bool skipAnimChoiceCheck = false) {
        if(VERBOSE){
            Debug.Log(name + " anim: "+animName + (stopFrame?"stop":""));
        }
        Initialise(skipAnimChoiceCheck);
        // Every component is disabled first, the current one included, so from here on
        // IsFrameStopped is true for all of them.
        for (int i = 0; i < animations.Length; i++) {
            animations[i].DisableAnimation();
        }
        
        if(animationsDict == null)
        {
            return;
        }
        // A missing name leaves all animations stopped and currentAnimation unchanged.
        if (!animationsDict.ContainsKey(animName)) {
            if (VERBOSE) {
                Debug.LogWarning("NO ANIMNAME OF NAME " + animName + " FOR " + name);
            }
            return;
        }
        
        if (stopFrame && currentAnimation != null) {
            currentAnimation.DisableAnimation();
            currentAnimation.UpdateFrame(stopFrameIndex);
        }
        
        bool alreadyPlaying = currentAnimation != null;
        
        // Because the loop above disabled everything, this early return is taken only for a
        // stopFrame replay of the current name, already frozen on stopFrameIndex just above. A
        // plain replay falls through and re-enables it.
        if (alreadyPlaying && currentAnimation.animationName == animName && 
            currentAnimation.IsFrameStopped().Equals(stopFrame)) {
            return;
        }
        
        if (alreadyPlaying) {
            currentAnimation.DisableAnimation();
        }

        animationsDict[animName].EnableAnimation();
        currentAnimation = animationsDict[animName];

        // Draws stopFrameIndex now instead of waiting for the first tick.
        if (instantChange) {
            currentAnimation.UpdateFrame(stopFrameIndex);
        }

        // Freezes the newly enabled animation on stopFrameIndex.
        if (stopFrame) {
            currentAnimation.DisableAnimation();
            currentAnimation.UpdateFrame(stopFrameIndex);
        }
    }

    [ContextMenu("Regenerate")]
    public void Regenerate() {
        string animName = "";
        string suffix = "";
        // Contains is case-sensitive, so a Female name does not match Male here; an Elder name
        // overrides both and uses the name without its SSAnimator_ prefix.
        if(name.Contains("Pip") 
        && name.Contains("Male") && 
        name.Contains("V2")){
            animName = "M";
            suffix = " V2";
        }
        if(name.Contains("Pip")
        && name.Contains("Female") && 
        name.Contains("V2")){
            animName = "F";
            suffix = " V2";
        }
        if(name.Contains("Elder")){
            animName = name.Replace("SSAnimator_","");
            suffix = "";
        }
        if(animName == ""){
            Debug.Log("Will work only for Pips or Elders");
            return;
        }
        var oldAnimations = GetComponents<SpriteSwapAnimation>();
        foreach(var animation in oldAnimations){
            // Removes the existing components so that the rebuilt set replaces them.
            DestroyImmediate(animation, true);
        }
        List<SpriteSwapAnimation> newAnimations = new List<SpriteSwapAnimation>();
        var frames = new List<Sprite>();
        foreach(AnimChoice anim in Enum.GetValues(typeof(AnimChoice))){
            frames.Clear();
            int i = 0;
            while(true)
            {
                // Sprites load as prefix, choice, space, index, suffix: for example "MGeneric 0
                // V2", then index 1, 2 and so on until a load returns null.
                var frame = Resources.Load<Sprite>(string.Format("{0}{1} {2}{3}",animName,anim,i,suffix));
                if(frame == null)
                {
                    break;
                }
                frames.Add(frame);
                i++;
            }
            if(frames.Count > 0)
            {
               var newAnim = gameObject.AddComponent<SpriteSwapAnimation>();
               newAnim.frames = frames.ToArray();
               // New animations are driven through the handler and keep animChoice unset, so
               // CheckAnimChoice in Initialise parses it from animationName.
               newAnim.usePlayTime = true;
               newAnim.animationName = anim.ToString();
               newAnim.enabled = false;
               newAnimations.Add(newAnim);
               Debug.Log(string.Format("Add SSA for {0}",anim));
            }
            else
            {
                Debug.LogWarning(string.Format("No SSA found for {0}",anim));
            }
        }
        animations = newAnimations.ToArray();
    }

    public void RefreshSwap() {
        if (currentAnimation != null) {
            currentAnimation.RefreshSwap();
        }
    }

}
