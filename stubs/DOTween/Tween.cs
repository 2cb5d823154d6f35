// Small working replacement for DOTween: the tween classes. A Tween has its own clock, delay, loops,
// completion and kill state; a Tweener moves one value of its target along an ease curve; a
// Sequence (Sequence.cs) runs other tweens on a timeline.
using System;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal float delay;
        internal int loops = 1;                // -1: forever
        internal bool autoKill = true;
        internal TweenCallback onComplete;
        internal Sequence sequence;            // the sequence this tween is nested in, if any

        internal bool isActive = true;         // false once killed
        internal bool isPlaying = true;        // tweens play as soon as they are made
        internal bool isComplete;

        bool _Started;
        int _LoopsDone;
        float _Position;                       // time since the (re)start, delay included

        /// <summary>The length of one loop, delay left out.</summary>
        internal abstract float Duration { get; }

        /// <summary>Reads the start values; called once, when the delay is over (or the tween's place
        /// in its sequence is reached).</summary>
        internal abstract void Startup();

        /// <summary>Sets the target to its value at time t (0..Duration) of a loop.</summary>
        internal abstract void Render(float t);

        /// <summary>True when the target (for a sequence: every target) has been destroyed.</summary>
        internal abstract bool TargetDestroyed { get; }

        /// <summary>Delay plus every loop; an endless tween counts one loop (only used for nested tweens).</summary>
        internal float FullDuration
        {
            get { return delay + Duration * Math.Max(loops, 1); }
        }

        /// <summary>One frame of a tween that is not in a sequence.</summary>
        internal void Step(float deltaTime)
        {
            if (!isActive || !isPlaying) return;
            if (TargetDestroyed)
            {
                KillTween();
                return;
            }
            Goto(_Position + deltaTime);
        }

        /// <summary>Moves the tween to the given time (delay included); on reaching its end it renders
        /// the end values and calls OnComplete.</summary>
        internal void Goto(float position)
        {
            if (isComplete) return;
            _Position = position;
            float t = position - delay;
            if (t < 0f) return;
            if (!_Started)
            {
                _Started = true;
                Startup();
            }

            float duration = Duration;
            if (duration <= 0f || (loops >= 0 && t >= duration * loops))
            {
                Finish();
                return;
            }

            int loop = (int)(t / duration);
            while (_LoopsDone < loop)
            {
                Render(duration);
                if (!isActive) return;
                _LoopsDone++;
                OnLoopRestart();
            }
            Render(Math.Max(0f, t - loop * duration));
        }

        void Finish()
        {
            Render(Duration);
            if (!isActive) return;
            isComplete = true;
            isPlaying = false;             // inside OnComplete the tween no longer counts as playing
            try
            {
                if (onComplete != null) onComplete();
            }
            finally
            {
                if (autoKill && sequence == null && isActive) KillTween();
            }
        }

        /// <summary>Back to the start of the first loop; start values already read are kept.</summary>
        internal virtual void Rewind(float position)
        {
            _Position = position;
            _LoopsDone = 0;
            isComplete = false;
        }

        /// <summary>Called between two loops.</summary>
        internal virtual void OnLoopRestart() { }

        internal virtual void KillTween()
        {
            isActive = false;
            isPlaying = false;
            DG.Tweening.Core.TweenUpdater.Remove(this);
        }
    }

    /// <summary>A tween of one value of its target, along an ease curve.</summary>
    public abstract class Tweener : Tween
    {
        internal object target;
        internal float duration;
        internal Ease ease = Ease.OutQuad;
        internal float overshootOrAmplitude = 1.70158f;
        internal float period;

        internal override float Duration
        {
            get { return duration; }
        }

        internal override bool TargetDestroyed
        {
            get
            {
                UnityEngine.Object o = target as UnityEngine.Object;
                return o is not null && o == null;
            }
        }

        internal override void Render(float t)
        {
            Apply(EaseCurves.Evaluate(ease, t, duration, overshootOrAmplitude, period));
        }

        /// <summary>Sets the target to the value at eased fraction f (0 start, 1 end; may go beyond).</summary>
        internal abstract void Apply(float f);
    }
}

namespace DG.Tweening.Core
{
    /// <summary>A Tweener of a value of type T, read with a getter when it starts and written with a
    /// setter each frame; lerp gives the value between start and end at an eased fraction.</summary>
    internal sealed class TweenerCore<T> : Tweener
    {
        readonly Func<T> _Getter;
        readonly Action<T> _Setter;
        readonly Func<T, T, float, T> _Lerp;
        readonly T _End;
        T _Start;

        internal TweenerCore(object target, Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            this.target = target;
            this.duration = duration;
            _Getter = getter;
            _Setter = setter;
            _End = endValue;
            _Lerp = lerp;
            TweenUpdater.Add(this);
        }

        internal override void Startup()
        {
            _Start = _Getter();
        }

        internal override void Apply(float f)
        {
            _Setter(_Lerp(_Start, _End, f));
        }
    }
}
