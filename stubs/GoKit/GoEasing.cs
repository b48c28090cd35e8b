// Stand-in for the GoKit tween library's easing functions (Robert Penner's formulas).
using System;

public static class GoEasing
{
    /// <summary>Eases t (clamped to [0,1]); 0 gives 0 and 1 gives exactly 1.</summary>
    public static float Evaluate(GoEaseType ease, float t)
    {
        if (t <= 0f)
            return 0f;
        if (t >= 1f)
            return 1f;

        switch (ease)
        {
            case GoEaseType.SineIn:
                return 1f - (float)Math.Cos(t * Math.PI / 2);
            case GoEaseType.SineOut:
                return (float)Math.Sin(t * Math.PI / 2);
            case GoEaseType.SineInOut:
                return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
            case GoEaseType.BackIn:
            {
                const float s = 1.70158f;
                return t * t * ((s + 1f) * t - s);
            }
            case GoEaseType.ElasticOut:
            {
                const double p = 0.3;
                const double s = p / 4;
                return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - s) * (2 * Math.PI) / p) + 1);
            }
            case GoEaseType.ExpoInOut:
                if (t < 0.5f)
                    return 0.5f * (float)Math.Pow(2, 20 * t - 10);
                return 1f - 0.5f * (float)Math.Pow(2, -20 * t + 10);
            // Every other ease type is linear here, unlike GoKit, which gives each its own curve.
            default:
                return t;
        }
    }
}
