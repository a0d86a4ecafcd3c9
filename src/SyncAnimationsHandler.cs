using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shared clock of the sprite animations that play on play time: the animations of a speed
/// advance together, one frame at each tick of that speed (GConfig's frames per second), and the
/// ones that share frame indices get the same index.
/// </summary>
public class SyncAnimationsHandler : MonoSingleton<SyncAnimationsHandler>
{
    private class SpeedGroup
    {
        public readonly List<IAnimation> anims = new List<IAnimation>();
        public float timer;
        public int sharedFrameIndex;
    }

    private readonly Dictionary<SpriteSwapAnimation.AnimSpeed, SpeedGroup> groups = new Dictionary<SpriteSwapAnimation.AnimSpeed, SpeedGroup>();

    public void RegisterAnim(IAnimation anim, SpriteSwapAnimation.AnimSpeed speed)
    {
        if (anim == null)
        {
            return;
        }
        SpeedGroup group;
        if (!groups.TryGetValue(speed, out group))
        {
            group = new SpeedGroup();
            groups[speed] = group;
        }
        if (!group.anims.Contains(anim))
        {
            group.anims.Add(anim);
        }
    }

    public void UnregisterAnim(IAnimation anim, SpriteSwapAnimation.AnimSpeed speed)
    {
        SpeedGroup group;
        if (groups.TryGetValue(speed, out group))
        {
            group.anims.Remove(anim);
        }
    }

    private static float FramesPerSecond(SpriteSwapAnimation.AnimSpeed speed)
    {
        if (GConfig.I == null)
        {
            return 4;
        }
        switch (speed)
        {
            case SpriteSwapAnimation.AnimSpeed.fast:
                return GConfig.I.fastAnimationFps;
            case SpriteSwapAnimation.AnimSpeed.fastest:
                return GConfig.I.fastestAnimationFps;
            default:
                return GConfig.I.basicAnimationFps;
        }
    }

    private void Update()
    {
        // A copy: ticking may register animations of a new speed.
        List<SpriteSwapAnimation.AnimSpeed> speeds = new List<SpriteSwapAnimation.AnimSpeed>(groups.Keys);
        foreach (var speed in speeds)
        {
            SpeedGroup group = groups[speed];
            float fps = FramesPerSecond(speed);
            if (fps <= 0)
            {
                continue;
            }
            group.timer += Time.deltaTime;
            float period = 1f / fps;
            while (group.timer >= period)
            {
                group.timer -= period;
                group.sharedFrameIndex++;
                // A copy: ticking may unregister animations.
                List<IAnimation> anims = new List<IAnimation>(group.anims);
                for (int i = 0; i < anims.Count; i++)
                {
                    anims[i].TickNextFrame(Time.time, group.sharedFrameIndex);
                }
            }
        }
    }
}
