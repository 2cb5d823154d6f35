// Small working replacement for DOTween: the settings (SetEase, SetDelay, SetLoops, SetAutoKill,
// OnComplete) and the controls (Play, Pause, TogglePause, Restart, Kill, IsPlaying) of a tween.
// The controls are extension methods, as in the library, so they may be called on a null tween.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tweener
        {
            t.ease = ease;
            return t;
        }

        /// <summary>overshoot: how far Back goes past its ends; for Elastic, the amplitude.</summary>
        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tweener
        {
            t.ease = ease;
            t.overshootOrAmplitude = overshoot;
            return t;
        }

        /// <summary>amplitude and period (seconds) are used by Elastic; amplitude is Back's overshoot.</summary>
        public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tweener
        {
            t.ease = ease;
            t.overshootOrAmplitude = amplitude;
            t.period = period;
            return t;
        }

        /// <summary>Waits this long before starting (and before reading the start values). In a
        /// sequence, set it before appending the tween.</summary>
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        /// <summary>Plays this many times in all (-1: forever), each time from the start.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops;
            return t;
        }

        /// <summary>false keeps the tween after it completes, so it can be restarted.</summary>
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.isActive && !t.isComplete) t.isPlaying = true;
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null && t.isActive) t.isPlaying = false;
            return t;
        }

        public static void TogglePause(this Tween t)
        {
            if (t == null || !t.isActive) return;
            if (t.isPlaying) t.Pause();
            else t.Play();
        }

        /// <summary>Plays again from the start; the start values read the first time are kept.</summary>
        public static void Restart(this Tween t, bool includeDelay = true)
        {
            if (t == null || !t.isActive) return;
            t.Rewind(includeDelay ? 0f : t.delay);
            t.isPlaying = true;
        }

        /// <summary>Stops the tween for good; with complete, it first jumps to its end (calling
        /// OnComplete).</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.isActive) return;
            if (complete && t.loops >= 0) t.Goto(t.delay + t.Duration * t.loops);
            if (t.isActive) t.KillTween();
        }

        /// <summary>True while the tween is alive, not paused and not yet complete.</summary>
        public static bool IsPlaying(this Tween t)
        {
            return t != null && t.isActive && t.isPlaying;
        }
    }
}
