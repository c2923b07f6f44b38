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

            float value = (float)random.NextDouble() * total;
            foreach (var pair in weightedValues)
            {
                if (value < pair.Key)
                    return pair.Value;
                value -= pair.Key;
            }

            return weightedValues[0].Value;
        }

        #endregion

        #region Scalars

        public static bool Between(int min, int max, int value)
        {
            return value >= min && value <= max;
        }

        public static float Clamp(float min, float max, float value)
        {
            return Math.Min(max, Math.Max(min, value));
        }

        public static Vector2 Clamp(Vector2 min, Vector2 max, Vector2 value)
        {
            return Vector2.Clamp(value, min, max);
        }

        /// <summary>
        /// Moves the value towards the target, keeping the given part of it each call.
        /// </summary>
        public static float Damping(float value, float target, float factor)
        {
            return value * factor + target * (1 - factor);
        }

        public static float InterpolateClamp(float from, float to, float amount)
        {
            return MathHelper.Lerp(from, to, Clamp(0, 1, amount));
        }

        #endregion

        #region Vectors

        public static Vector2 VectorSetLength(Vector2 vector, float length)
        {
            if (ZeroLength(vector))
                return Vector2.Zero;
            return Vector2.Normalize(vector) * length;
        }

        public static bool ZeroLength(Vector2 vector)
        {
            return vector.LengthSquared() < 1e-12f;
        }

        #endregion
    }
}
