// Stand-in for DG.Tweening's tween types (DOTween): Tween, Tweener and Sequence. A tween's position runs from 0 to
// delay + duration * loops; every frame the manager (DOTween.cs) moves it on by Time.deltaTime (unscaledDeltaTime
// with SetUpdate(true)), sets the target value through the tween's setter and calls OnStart (once, after the delay,
// when the start value is read), OnUpdate, OnStepComplete (each loop), OnComplete and OnKill. A finished tween is
// killed unless SetAutoKill(false). Tweens put in a Sequence are driven by the sequence instead.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease
    {
        Unset,
        Linear,
        InSine,
        OutSine,
        InOutSine,
        InQuad,
        OutQuad,
        InOutQuad,
        InCubic,
        OutCubic,
        InOutCubic,
        InQuart,
        OutQuart,
        InOutQuart,
        InExpo,
        OutExpo,
        InOutExpo,
        InBack,
        OutBack,
        InOutBack,
        InBounce,
        OutBounce,
        InOutBounce
    }

    public enum LoopType
    {
        Restart,
        Yoyo,
        Incremental
    }

    public abstract class Tween
    {
        public object id;
        public object target;
        public float timeScale = 1f;

        public TweenCallback onStart;
        public TweenCallback onUpdate;
        public TweenCallback onStepComplete;
        public TweenCallback onComplete;
        public TweenCallback onKill;

        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease;
        internal bool isIndependentUpdate;
        internal bool autoKill = true;
        internal bool isRelative;

        internal bool active = true;
        internal bool playing = true;
        internal bool started;
        internal bool completed;
        internal float position;
        internal int completedLoops;
        internal Sequence parent;

        /// <summary>Delay plus every loop; infinity for infinite loops.</summary>
        internal float FullDuration
        {
            get { return loops < 0 ? float.PositiveInfinity : delay + duration * loops; }
        }

        /// <summary>Reads the start values (at the end of the delay).</summary>
        internal abstract void Startup();

        /// <summary>Sets the target to its state at loopTime (0..duration) of loop number loop.</summary>
        internal abstract void ApplyAt(float loopTime, int loop);

        /// <summary>Moves the tween to pos (0..FullDuration) and calls the callbacks that this crosses.</summary>
        internal void GotoPosition(float pos)
        {
            if (!active)
                return;
            if (pos < 0f)
                pos = 0f;
            float full = FullDuration;
            // Frame steps summed in floats fall just short of the end: snap within a tenth of a millisecond.
            if (pos > full - 1e-4f)
                pos = full;
            position = pos;

            if (pos < full)
                completed = false;

            if (pos < delay)
            {
                // Back at the start (a restarted loop of the parent sequence) once the start values are known.
                if (started)
                {
                    ApplyAt(0f, 0);
                    completedLoops = 0;
                }
                return;
            }

            if (!started)
            {
                started = true;
                Startup();
                onStart?.Invoke();
                if (!active)
                    return;
            }

            float t = pos - delay;
            int loop;
            float loopTime;
            int doneLoops;
            if (duration <= 0f)
            {
                loop = loops < 0 ? 0 : Math.Max(0, loops - 1);
                loopTime = 0f;
                doneLoops = loops < 0 ? 0 : loops;
            }
            else
            {
                loop = (int)(t / duration);
                loopTime = t - loop * duration;
                doneLoops = loop;
                if (loops >= 0 && loop >= loops)
                {
                    loop = loops - 1;
                    loopTime = duration;
                    doneLoops = loops;
                }
            }

            // Each loop that ends now first reaches its end state, then OnStepComplete is called.
            if (doneLoops < completedLoops)
                completedLoops = doneLoops;
            while (completedLoops < doneLoops && active)
            {
                ApplyAt(duration, completedLoops);
                completedLoops++;
                if (active)
                    onStepComplete?.Invoke();
            }
            if (!active)
                return;

            ApplyAt(loopTime, loop);
            onUpdate?.Invoke();

            if (pos >= full && !completed && active)
            {
                completed = true;
                onComplete?.Invoke();
                if (autoKill && parent == null)
                    DoKill();
            }
        }

        /// <summary>Ends the tween at its end state (or at the end of one loop, for infinite loops).</summary>
        internal void DoComplete()
        {
            if (!active || completed)
                return;
            if (loops >= 0)
            {
                GotoPosition(FullDuration);
                return;
            }
            if (!started)
            {
                started = true;
                Startup();
                onStart?.Invoke();
            }
            ApplyAt(duration, 0);
            completed = true;
            onComplete?.Invoke();
            if (autoKill && parent == null)
                DoKill();
        }

        internal virtual void DoKill()
        {
            if (!active)
                return;
            active = false;
            playing = false;
            TweenManager.Remove(this);
            onKill?.Invoke();
        }
    }

    public abstract class Tweener : Tween
    {
    }

    /// <summary>A tweener between two values of T, through getter and setter.</summary>
    internal class ValueTweener<T> : Tweener
    {
        private readonly DOGetter<T> getter;
        private readonly DOSetter<T> setter;
        private readonly Func<T, T, float, T> lerp;
        private readonly Func<T, T, T> add;
        private readonly Func<T, T, T> subtract;
        private readonly T endValue;
        private T startValue;
        private T changeValue;

        internal ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add, Func<T, T, T> subtract)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
            this.add = add;
            this.subtract = subtract;
            ease = DOTween.defaultEaseType;
            autoKill = DOTween.defaultAutoKill;
            loopType = DOTween.defaultLoopType;
        }

        internal override void Startup()
        {
            startValue = getter();
            changeValue = isRelative ? endValue : subtract(endValue, startValue);
        }

        internal override void ApplyAt(float loopTime, int loop)
        {
            if (IsTargetDestroyed())
            {
                DoKill();
                return;
            }
            float norm = duration > 0f ? loopTime / duration : 1f;
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
                norm = 1f - norm;
            float eased = Easing.Evaluate(ease, norm);

            T from = startValue;
            if (loopType == LoopType.Incremental)
            {
                for (int i = 0; i < loop; i++)
                    from = add(from, changeValue);
            }
            setter(lerp(from, add(from, changeValue), eased));
        }

        /// <summary>A tween on a destroyed Unity object ends quietly, as DOTween's safe mode does.</summary>
        private bool IsTargetDestroyed()
        {
            UnityEngine.Object unityTarget = target as UnityEngine.Object;
            return target != null && unityTarget is not null && unityTarget == null;
        }
    }

    /// <summary>
    /// A timeline of tweens and callbacks. Append puts a tween after everything so far, Join starts it with the last
    /// appended or inserted one, Insert at a given time; AppendInterval adds an empty stretch; Append/InsertCallback
    /// call at a time. Nested tweens leave the manager and are driven by the sequence's position.
    /// </summary>
    public sealed class Sequence : Tween
    {
        private class Entry
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
            public bool fired;
        }

        private readonly List<Entry> entries = new List<Entry>();
        private float lastStart;
        private int currentLoop = -1;

        internal Sequence()
        {
            ease = Ease.Linear;
            autoKill = DOTween.defaultAutoKill;
            loopType = DOTween.defaultLoopType;
        }

        internal void AddTween(float at, Tween t)
        {
            if (t == null || t.parent != null || !t.active)
                return;
            TweenManager.Remove(t);
            t.parent = this;
            if (t.loops < 0)
                t.loops = 1;
            entries.Add(new Entry { at = at, tween = t });
            lastStart = at;
            duration = Math.Max(duration, at + t.FullDuration);
        }

        internal void AddCallback(float at, TweenCallback callback)
        {
            entries.Add(new Entry { at = at, callback = callback });
            duration = Math.Max(duration, at);
        }

        internal float Length
        {
            get { return duration; }
        }

        internal float LastStart
        {
            get { return lastStart; }
        }

        internal void AddInterval(float interval)
        {
            duration += interval;
        }

        internal override void Startup()
        {
        }

        internal override void ApplyAt(float loopTime, int loop)
        {
            if (loop != currentLoop)
            {
                currentLoop = loop;
                foreach (Entry e in entries)
                    e.fired = false;
            }
            float norm = duration > 0f ? loopTime / duration : 1f;
            bool backwards = loopType == LoopType.Yoyo && loop % 2 == 1;
            if (backwards)
                norm = 1f - norm;
            float seqTime = Easing.Evaluate(ease, norm) * duration;

            // A copy: callbacks may add to or kill this sequence.
            foreach (Entry e in entries.ToArray())
            {
                if (!active)
                    return;
                if (e.tween != null)
                {
                    if (seqTime >= e.at || e.tween.started)
                        e.tween.GotoPosition(seqTime - e.at);
                }
                else if (!e.fired && (backwards ? seqTime <= e.at : seqTime >= e.at))
                {
                    e.fired = true;
                    e.callback?.Invoke();
                }
            }
        }

        internal override void DoKill()
        {
            if (!active)
                return;
            base.DoKill();
            foreach (Entry e in entries)
            {
                if (e.tween != null)
                {
                    e.tween.parent = null;
                    e.tween.DoKill();
                }
            }
        }
    }
}
