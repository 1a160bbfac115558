/*
 * Maps each Equation to its easing formula: Evaluate switches on the enum, stacks spellings that
 * share a curve as cases of one branch, and sends Linear, LINEAR and any unlisted value to the
 * default, which returns t unchanged; the piecewise bounce lives in its own helper.
 */
using System;

namespace Ease
{
    /// <summary>
    /// The formula of each Equation: eased progress for a linear progress t in [0, 1], with
    /// f(0) = 0 and f(1) = 1. Back, elastic and spring curves overshoot in between.
    /// </summary>
    public static class EquationCurves
    {
        /// <summary>
        /// Used by both back curves; with it EASE_IN_BACK dips to about -0.088 at t = 0.5 before
        /// rising to 1.
        /// </summary>
        private const float BackOvershoot = 1.70158f;

        /// <summary>
        /// t is not clamped, so most formulas extrapolate outside [0, 1]; only the expo and elastic
        /// branches pin their ends.
        /// </summary>
        public static float Evaluate(this Equation equation, float t)
        {
            switch (equation)
            {
                case Equation.SmoothStep:
                    // Zero slope at both ends; t = 0.25 gives 0.0625 * 2.5 = 0.15625.
                    return t * t * (3f - 2f * t);
                case Equation.LINEAR_TO_EASE_OUT:
                    // Starts with the slope of a linear tween and ends with zero speed.
                    return t + t * t - t * t * t;

                case Equation.EaseInQuad:
                case Equation.QUADIN:
                    return t * t;
                case Equation.OutQuad:
                    // t = 0.5 gives 0.75.
                    return t * (2f - t);

                case Equation.CUBIC_EASE_IN:
                case Equation.EaseInCubic:
                    return t * t * t;
                case Equation.OutCubic:
                case Equation.EaseOutCubic:
                    {
                        // Mirrors the cubic in about the end point; t = 0.5 gives 1 - 0.125 =
                        // 0.875.
                        float u = t - 1f;
                        return u * u * u + 1f;
                    }
                case Equation.InOutCubic:
                    // Both halves give 0.5 at t = 0.5 (4 * 0.125, and 0.5 * -1 + 1), so the curve
                    // is continuous.
                    if (t < 0.5f)
                    {
                        return 4f * t * t * t;
                    }
                    else
                    {
                        float u = 2f * t - 2f;
                        return 0.5f * u * u * u + 1f;
                    }

                case Equation.QuartIn:
                    return t * t * t * t;
                case Equation.QuartOut:
                case Equation.EaseOutQuart:
                    {
                        float u = t - 1f;
                        return 1f - u * u * u * u;
                    }

                case Equation.SINE_IN:
                    // t = 0.5 gives 1 - cos(pi/4), about 0.293.
                    return 1f - MathF.Cos(t * MathF.PI / 2f);
                case Equation.SINE_IN_OUT:
                    return -0.5f * (MathF.Cos(MathF.PI * t) - 1f);

                case Equation.EaseInExpo:
                    // The formula alone gives 2^-10, about 0.001, at t = 0, so the branch forces
                    // an exact start.
                    return t <= 0f ? 0f : MathF.Pow(2f, 10f * (t - 1f));

                case Equation.CircOut:
                case Equation.CIRCULAR_EASE_OUT:
                    {
                        float u = t - 1f;
                        // Keeps the root real when t falls outside [0, 2], returning 0 instead of
                        // NaN.
                        return MathF.Sqrt(Math.Max(0f, 1f - u * u));
                    }
                case Equation.IN_OUT_CIRC:
                    // Both halves give 0.5 at t = 0.5, joining the two quarter circles.
                    if (t < 0.5f)
                    {
                        return 0.5f * (1f - MathF.Sqrt(Math.Max(0f, 1f - 4f * t * t)));
                    }
                    else
                    {
                        float u = 2f * t - 2f;
                        return 0.5f * (MathF.Sqrt(Math.Max(0f, 1f - u * u)) + 1f);
                    }

                case Equation.EASE_IN_BACK:
                    return t * t * ((BackOvershoot + 1f) * t - BackOvershoot);
                case Equation.BackOut:
                    {
                        float u = t - 1f;
                        return u * u * ((BackOvershoot + 1f) * u + BackOvershoot) + 1f;
                    }

                case Equation.ELASTIC_OUT:
                case Equation.EaseOutElastic:
                    {
                        // At t = 1 the formula is about 1.0005, so the ends are pinned for the
                        // tween to finish exactly on its target.
                        if (t <= 0f || t >= 1f)
                        {
                            return t <= 0f ? 0f : 1f;
                        }
                        // The period/4 shift makes the sine -1 at t = 0, so the formula starts at
                        // 0.
                        const float period = 0.3f;
                        return MathF.Pow(2f, -10f * t) * MathF.Sin((t - period / 4f) * (2f * MathF.PI) / period) + 1f;
                    }

                case Equation.BounceOut:
                    return BounceOut(t);

                case Equation.SpringOut:
                    {
                        // Overshoots, swings back a few times with falling size and settles on 1.
                        float swing = MathF.Sin(t * MathF.PI * (0.2f + 2.5f * t * t * t)) * MathF.Pow(1f - t, 2.2f) + t;
                        // At t = 0.5 swing is about 0.657 and the factor 1.6, giving about 1.05;
                        // at t = 1 both terms reduce to exactly 1.
                        return swing * (1f + 1.2f * (1f - t));
                    }

                default:
                    // Linear and LINEAR.
                    return t;
            }
        }

        private static float BounceOut(float t)
        {
            // Four parabolas of the same width; each segment subtracts its midpoint and adds its
            // bounce low (0.75, 0.9375, 0.984375), so t = 0.5 gives about 0.766.
            if (t < 1f / 2.75f)
            {
                return 7.5625f * t * t;
            }
            if (t < 2f / 2.75f)
            {
                t -= 1.5f / 2.75f;
                return 7.5625f * t * t + 0.75f;
            }
            if (t < 2.5f / 2.75f)
            {
                t -= 2.25f / 2.75f;
                return 7.5625f * t * t + 0.9375f;
            }
            // At t = 1 this gives 0.015625 + 0.984375 = 1 exactly.
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }
    }
}
