/// <summary>
/// The animation a creature plays. SpriteSwapAnimator loads the frames of each choice by its name
/// ("&lt;prefix&gt;Walk 0", "&lt;prefix&gt;Walk 1"...), and a SpriteSwapAnimation whose name matches a choice
/// takes it. NONE leaves the current animation as it is.
/// </summary>
public enum AnimChoice
{
    NONE,
    Idle,
    Walk,
    Work,
    Work_FrontWave,
    Transport,
    Sit,
    Think,
    Yell,
    Dance,
    Scared,
    Generic
}
