// Small working replacement for DOTween: the DO* shortcut methods that make tweens of Unity
// components (moves, scales, rotations, shake, fades and colours, light intensity, camera size) and
// DOKill. Each tween's target is the component it is called on; it reads its start value when it
// starts. DG.Tweening.Plugins.Options (where the library keeps tween options) holds the shake's.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        // ---- Transform: position ----

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return new TweenerCore<Vector3>(target, () => target.position, v => target.position = Snap(v, snapping), endValue, duration, Lerp);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Axis(target, () => target.position, v => target.position = v, 0, endValue, duration, snapping);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Axis(target, () => target.position, v => target.position = v, 1, endValue, duration, snapping);
        }

        public static Tweener DOMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Axis(target, () => target.position, v => target.position = v, 2, endValue, duration, snapping);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return new TweenerCore<Vector3>(target, () => target.localPosition, v => target.localPosition = Snap(v, snapping), endValue, duration, Lerp);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Axis(target, () => target.localPosition, v => target.localPosition = v, 0, endValue, duration, snapping);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Axis(target, () => target.localPosition, v => target.localPosition = v, 1, endValue, duration, snapping);
        }

        // ---- Transform: scale (local) ----

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new TweenerCore<Vector3>(target, () => target.localScale, v => target.localScale = v, endValue, duration, Lerp);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return Axis(target, () => target.localScale, v => target.localScale = v, 0, endValue, duration, false);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return Axis(target, () => target.localScale, v => target.localScale = v, 1, endValue, duration, false);
        }

        // ---- Transform: rotation, as Euler angles, each axis the shortest way round ----

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return new TweenerCore<Vector3>(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration, LerpAngles);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            return new TweenerCore<Vector3>(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration, LerpAngles);
        }

        // ---- Transform: shake ----

        /// <summary>Shakes the position in the x-y plane, about vibrato times a second, each shake
        /// turned up to randomness degrees from straight back; with fadeOut the shakes die down. It
        /// ends back at the start position.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            ShakeOptions options = new ShakeOptions { strength = strength, vibrato = vibrato, randomness = randomness, fadeOut = fadeOut };
            Vector3[] path = options.Path(duration);
            return new TweenerCore<Vector3>(target, () => target.position, v => target.position = Snap(v, snapping), new Vector3(), duration,
                (start, end, f) => start + ShakeOptions.Offset(path, f)).SetEase(Ease.Linear);
        }

        // ---- Renderers, UI, audio, light, camera ----

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return new TweenerCore<float>(target, () => target.color.a, a => target.color = WithAlpha(target.color, a), endValue, duration, Lerp);
        }

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return new TweenerCore<Color>(target, () => target.color, c => target.color = c, endValue, duration, Lerp);
        }

        public static Tweener DOColor(this Material target, Color endValue, float duration)
        {
            return new TweenerCore<Color>(target, () => target.color, c => target.color = c, endValue, duration, Lerp);
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return new TweenerCore<float>(target, () => target.color.a, a => target.color = WithAlpha(target.color, a), endValue, duration, Lerp);
        }

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return new TweenerCore<float>(target, () => target.volume, v => target.volume = v, endValue, duration, Lerp);
        }

        public static Tweener DOIntensity(this Light target, float endValue, float duration)
        {
            return new TweenerCore<float>(target, () => target.intensity, v => target.intensity = v, endValue, duration, Lerp);
        }

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
        {
            return new TweenerCore<float>(target, () => target.orthographicSize, v => target.orthographicSize = v, endValue, duration, Lerp);
        }

        // ---- Kill ----

        /// <summary>Kills every running tween (not nested in a sequence) whose target is this
        /// component; with complete, each first jumps to its end. Returns how many were killed.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            int killed = 0;
            foreach (Tween t in TweenUpdater.All())
            {
                Tweener tweener = t as Tweener;
                if (tweener != null && tweener.isActive && ReferenceEquals(tweener.target, target))
                {
                    tweener.Kill(complete);
                    killed++;
                }
            }
            return killed;
        }

        // ---- helpers ----

        /// <summary>A tween of one axis of a vector property; the other axes are read fresh each
        /// frame, so tweens of different axes of the same property can run together.</summary>
        static Tweener Axis(Component target, Func<Vector3> get, Action<Vector3> set, int axis, float endValue, float duration, bool snapping)
        {
            return new TweenerCore<float>(target, () => get()[axis], x =>
            {
                Vector3 v = get();
                v[axis] = snapping ? MathF.Round(x) : x;
                set(v);
            }, endValue, duration, Lerp);
        }

        static float Lerp(float a, float b, float f)
        {
            return f == 1f ? b : a + (b - a) * f;
        }

        static Vector3 Lerp(Vector3 a, Vector3 b, float f)
        {
            return f == 1f ? b : a + (b - a) * f;
        }

        static Color Lerp(Color a, Color b, float f)
        {
            if (f == 1f) return b;
            return new Color(a.r + (b.r - a.r) * f, a.g + (b.g - a.g) * f, a.b + (b.b - a.b) * f, a.a + (b.a - a.a) * f);
        }

        /// <summary>Per axis, turns from a toward b by the shorter way round (at most 180 degrees).</summary>
        static Vector3 LerpAngles(Vector3 a, Vector3 b, float f)
        {
            if (f == 1f) return b;
            Vector3 delta = new Vector3(ShortestTurn(b.x - a.x), ShortestTurn(b.y - a.y), ShortestTurn(b.z - a.z));
            return a + delta * f;
        }

        static float ShortestTurn(float degrees)
        {
            degrees %= 360f;
            if (degrees > 180f) degrees -= 360f;
            else if (degrees < -180f) degrees += 360f;
            return degrees;
        }

        static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z)) : v;
        }

        static Color WithAlpha(Color c, float a)
        {
            c.a = a;
            return c;
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    /// <summary>The settings of a shake, and the path of offsets they give.</summary>
    internal struct ShakeOptions
    {
        internal float strength;
        internal int vibrato;
        internal float randomness;
        internal bool fadeOut;

        /// <summary>Offsets from the start position: one point per shake (vibrato a second), each
        /// roughly opposite the one before (turned by up to randomness degrees), smaller and smaller
        /// with fadeOut; the first and last are zero.</summary>
        internal Vector3[] Path(float duration)
        {
            int moves = Math.Max(2, (int)MathF.Round(duration * vibrato));
            Vector3[] points = new Vector3[moves + 1];
            float angle = UnityEngine.Random.Range(0f, 360f);
            for (int i = 1; i < moves; i++)
            {
                float size = fadeOut ? strength * (moves - i) / moves : strength;
                float radians = angle * MathF.PI / 180f;
                points[i] = new Vector3(MathF.Cos(radians) * size, MathF.Sin(radians) * size, 0f);
                angle += 180f + UnityEngine.Random.Range(-randomness, randomness);
            }
            return points;
        }

        /// <summary>The offset at fraction f (0..1) of the path, going straight from point to point.</summary>
        internal static Vector3 Offset(Vector3[] path, float f)
        {
            float position = Math.Clamp(f, 0f, 1f) * (path.Length - 1);
            int i = Math.Min((int)position, path.Length - 2);
            Vector3 a = path[i];
            return a + (path[i + 1] - a) * (position - i);
        }
    }
}
