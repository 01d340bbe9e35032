// Stand-in for DOTween's Ease enum (DG.Tweening): the eases the game uses, with the usual easing curves.
using System;

namespace DG.Tweening
{
    /// <summary>
    /// DOTween's Ease enum starts with Unset before Linear and has many more eases; this one has
    /// only these ten and Linear is 0, so the numeric values differ from the library's.
    /// </summary>
    public enum Ease
    {
        Linear,
        OutQuad,
        OutSine,
        InOutSine,
        OutQuart,
        InOutQuart,
        OutExpo,
        OutCirc,
        OutBack,
        OutElastic
    }

    internal static class EaseCurves
    {
        // p is the time fraction 0..1; the result is the progress (may overshoot for Back/Elastic).
        internal static float Evaluate(Ease ease, float p)
        {
            double t = p;
            switch (ease)
            {
                case Ease.Linear:
                    return p;
                case Ease.OutQuad:
                    return (float)(1 - (1 - t) * (1 - t));
                case Ease.OutSine:
                    return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine:
                    return (float)(-(Math.Cos(Math.PI * t) - 1) / 2);
                case Ease.OutQuart:
                    return (float)(1 - Math.Pow(1 - t, 4));
                case Ease.InOutQuart:
                    return (float)(t < 0.5 ? 8 * Math.Pow(t, 4) : 1 - Math.Pow(-2 * t + 2, 4) / 2);
                case Ease.OutExpo:
                    return t >= 1 ? 1f : (float)(1 - Math.Pow(2, -10 * t));
                case Ease.OutCirc:
                    return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
                case Ease.OutBack:
                {
                    const double c1 = 1.70158;
                    const double c3 = c1 + 1;
                    return (float)(1 + c3 * Math.Pow(t - 1, 3) + c1 * Math.Pow(t - 1, 2));
                }
                case Ease.OutElastic:
                {
                    if (t <= 0) return 0f;
                    if (t >= 1) return 1f;
                    const double c4 = 2 * Math.PI / 3;
                    return (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * c4) + 1);
                }
                default:
                    return p;
            }
        }
    }
}
