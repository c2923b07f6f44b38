using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Quasar.Global
{
    /// <summary>
    /// Math helpers shared by the engine and the games, and the engine's random generator.
    /// </summary>
    public static class GameMath
    {
        #region Random

        private static Random random = new Random();

        public static Random Random { get { return random; } }

        /// <summary>
        /// Leaves in the list only the given number of its items, picked at random.
        /// </summary>
        public static void Pick<T>(this Random random, List<T> list, int count)
        {
            // Removes random items until count remain, keeping the order of the rest. A count at
            // or above the size leaves the list unchanged.
            while (list.Count > count)
            {
                list.RemoveAt(random.Next(list.Count));
            }
        }

        /// <summary>
        /// Selects one value at random, each with the chance its weight gives it.
        /// </summary>
        public static T RandomSelect<T>(this Random random, List<KeyValuePair<float, T>> weightedValues)
        {
            float total = 0;
            foreach (var pair in weightedValues)
            {
                total += pair.Key;
            }

            // For example, weights 1 and 3 give a total of 4. A value below 1 picks the first, and
            // anything else the second, so their chances are 25% and 75%.
            float value = (float)random.NextDouble() * total;
            foreach (var pair in weightedValues)
            {
                if (value < pair.Key)
                    return pair.Value;
                value -= pair.Key;
            }

            // Reached when every weight is zero, or when rounding leaves the value past the last
            // weight; an empty list throws here.
            return weightedValues[0].Value;
        }

        public static float NextFloat(this Random random)
        {
            return (float)random.NextDouble();
        }

        public static float NextFloat(this Random random, float max)
        {
            return (float)random.NextDouble() * max;
        }

        public static float NextFloat(this Random random, float min, float max)
        {
            // From min up to max; the cast to float can round a value just under max up to max
            // itself.
            return min + (float)random.NextDouble() * (max - min);
        }

        #endregion

        #region Scalars

        public const float Pi = MathHelper.Pi;
        public const float PiOver2 = MathHelper.PiOver2;

        public static long ParseLong(string text)
        {
            // The invariant culture parses the text the same way on any machine's locale; text
            // that is not a whole number throws.
            return long.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static bool Between(int min, int max, int value)
        {
            // Both ends are inclusive.
            return value >= min && value <= max;
        }

        public static float Clamp(float min, float max, float value)
        {
            // Takes min and max before the value, unlike MathHelper.Clamp. When min exceeds max,
            // max wins.
            return Math.Min(max, Math.Max(min, value));
        }

        public static int Clamp(int min, int max, int value)
        {
            return Math.Min(max, Math.Max(min, value));
        }

        public static Vector2 Clamp(Vector2 min, Vector2 max, Vector2 value)
        {
            // Vector2.Clamp takes the value first; this overload keeps this file's min, max, value
            // order.
            return Vector2.Clamp(value, min, max);
        }

        /// <summary>
        /// Moves the value towards the target, keeping the given part of it each call.
        /// </summary>
        public static float Damping(float value, float target, float factor)
        {
            // A factor of 1 never moves and 0 jumps to the target. For example, value 0, target 10
            // and factor 0.9 give 1, then 1.9.
            return value * factor + target * (1 - factor);
        }

        /// <summary>
        /// Moves the value the given part of the way to the target.
        /// </summary>
        public static float Interpolate(this float value, float target, float amount)
        {
            return MathHelper.Lerp(value, target, amount);
        }

        /// <summary>
        /// Moves the value towards the target by at most the step.
        /// </summary>
        public static float Approximate(float value, float target, float step)
        {
            // Never overshoots: from 8 towards 10 with a step of 3 it gives 10.
            return value < target ? Math.Min(value + step, target) : Math.Max(value - step, target);
        }

        public static float InterpolateClamp(float from, float to, float amount)
        {
            // The amount is clamped to [0, 1], so the result never leaves the span between the
            // ends.
            return MathHelper.Lerp(from, to, Clamp(0, 1, amount));
        }

        #endregion

        #region Angles and colours

        /// <summary>
        /// The angle of the vector from the X axis, in radians.
        /// </summary>
        public static float VectorAngle(Vector2 vector)
        {
            return (float)Math.Atan2(vector.Y, vector.X);
        }

        public static float VectorAngle(ref Vector2 vector)
        {
            return VectorAngle(vector);
        }

        /// <summary>
        /// The angle brought into [0, 2π).
        /// </summary>
        public static float WrapAngle(float angle)
        {
            // The remainder keeps the sign of the angle, so a negative one is shifted up: -π/2
            // gives 3π/2.
            angle %= MathHelper.TwoPi;
            return angle < 0 ? angle + MathHelper.TwoPi : angle;
        }

        /// <summary>
        /// Turns the angle towards the target the short way round, keeping the given part of the difference.
        /// </summary>
        public static float AngleDamping(float angle, float target, float factor)
        {
            // MathHelper.WrapAngle brings the difference into [-π, π], so the turn goes the short
            // way. For example, 350° towards 10° with factor 0.5 gives 0°. The result itself is
            // not wrapped.
            return target + MathHelper.WrapAngle(angle - target) * factor;
        }

        /// <summary>
        /// The angle the given part of the way from one angle to the other, the short way round.
        /// </summary>
        public static float AngleInterpolate(float from, float to, float amount)
        {
            return from + MathHelper.WrapAngle(to - from) * amount;
        }

        public static Vector3 RGBToVector(int r, int g, int b)
        {
            // Turns 0–255 components into the 0–1 range the vectors use.
            return new Vector3(r, g, b) / 255f;
        }

        #endregion

        #region Vectors

        public static Vector2 VectorSetLength(Vector2 vector, float length)
        {
            // Near-zero vectors give zero rather than the NaN that normalising them would.
            if (ZeroLength(vector))
                return Vector2.Zero;
            return Vector2.Normalize(vector) * length;
        }

        public static bool ZeroLength(Vector2 vector)
        {
            // Compares the squared length, so the threshold is a length of 1e-6.
            return vector.LengthSquared() < 1e-12f;
        }

        public static bool ZeroLength(Vector3 vector)
        {
            return vector.LengthSquared() < 1e-12f;
        }

        public static Vector2 ToVector2(this Vector3 vector)
        {
            return new Vector2(vector.X, vector.Y);
        }

        public static Vector2 ToVector2(this Vector4 vector)
        {
            return new Vector2(vector.X, vector.Y);
        }

        #endregion
    }
}
