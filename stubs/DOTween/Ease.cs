// Small working replacement for DOTween: the ease curves, by the standard closed-form formulas.
using System;

namespace DG.Tweening
{
    /// <summary>
    /// Holds fewer curves than DOTween's Ease, which also has Quart, Quint, Circ, Bounce and Flash
    /// eases and begins with Unset, so Linear is 0 and the default value here, while in DOTween the
    /// numbers differ and the default is Unset.
    /// </summary>
    public enum Ease
    {
        Linear,
        InSine, OutSine, InOutSine,
        InQuad, OutQuad, InOutQuad,
        InCubic, OutCubic, InOutCubic,
        InExpo, OutExpo, InOutExpo,
        InBack, OutBack, InOutBack,
        InElastic, OutElastic, InOutElastic
    }

    internal static class EaseCurves
    {
        const float HalfPi = MathF.PI / 2f;
        const float TwoPi = MathF.PI * 2f;

        /// <summary>The eased fraction (0 at the start, 1 at the end) at a time of a tween.
        /// Back uses overshootOrAmplitude as its overshoot; Elastic uses it as its amplitude and
        /// period in seconds (0: 0.3 of the duration, 0.45 for InOut).</summary>
        internal static float Evaluate(Ease ease, float time, float duration, float overshootOrAmplitude, float period)
        {
            if (duration <= 0f || time >= duration) return 1f;
            float t = time / duration;
            float s = overshootOrAmplitude;
            switch (ease)
            {
                case Ease.Linear: return t;

                case Ease.InSine: return 1f - MathF.Cos(t * HalfPi);
                case Ease.OutSine: return MathF.Sin(t * HalfPi);
                case Ease.InOutSine: return -0.5f * (MathF.Cos(MathF.PI * t) - 1f);

                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.InOutQuad:
                    t *= 2f;
                    if (t < 1f) return 0.5f * t * t;
                    t -= 1f;
                    return -0.5f * (t * (t - 2f) - 1f);

                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: t -= 1f; return t * t * t + 1f;
                case Ease.InOutCubic:
                    t *= 2f;
                    if (t < 1f) return 0.5f * t * t * t;
                    t -= 2f;
                    return 0.5f * (t * t * t + 2f);

                case Ease.InExpo: return t == 0f ? 0f : MathF.Pow(2f, 10f * (t - 1f));
                case Ease.OutExpo: return 1f - MathF.Pow(2f, -10f * t);
                case Ease.InOutExpo:
                    if (t == 0f) return 0f;
                    t *= 2f;
                    if (t < 1f) return 0.5f * MathF.Pow(2f, 10f * (t - 1f));
                    return 0.5f * (2f - MathF.Pow(2f, -10f * (t - 1f)));

                case Ease.InBack: return t * t * ((s + 1f) * t - s);
                case Ease.OutBack: t -= 1f; return t * t * ((s + 1f) * t + s) + 1f;
                case Ease.InOutBack:
                    s *= 1.525f;
                    t *= 2f;
                    if (t < 1f) return 0.5f * (t * t * ((s + 1f) * t - s));
                    t -= 2f;
                    return 0.5f * (t * t * ((s + 1f) * t + s) + 2f);

                case Ease.InElastic:
                case Ease.OutElastic:
                case Ease.InOutElastic:
                    return Elastic(ease, t, duration, overshootOrAmplitude, period);
            }
            return t;
        }

        static float Elastic(Ease ease, float t, float duration, float amplitude, float period)
        {
            if (t == 0f) return 0f;
            float p = period > 0f ? period / duration : (ease == Ease.InOutElastic ? 0.45f : 0.3f);
            float a = amplitude;
            float s;
            if (a < 1f)
            {
                a = 1f;
                s = p / 4f;
            }
            else
            {
                s = p / TwoPi * MathF.Asin(1f / a);
            }

            switch (ease)
            {
                case Ease.InElastic:
                    t -= 1f;
                    return -(a * MathF.Pow(2f, 10f * t) * MathF.Sin((t - s) * TwoPi / p));
                case Ease.OutElastic:
                    return a * MathF.Pow(2f, -10f * t) * MathF.Sin((t - s) * TwoPi / p) + 1f;
                default:
                    t = t * 2f - 1f;
                    if (t < 0f) return -0.5f * (a * MathF.Pow(2f, 10f * t) * MathF.Sin((t - s) * TwoPi / p));
                    return a * MathF.Pow(2f, -10f * t) * MathF.Sin((t - s) * TwoPi / p) * 0.5f + 1f;
            }
        }
    }
}
