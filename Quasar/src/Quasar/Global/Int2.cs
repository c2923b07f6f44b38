/*
 * An integer pair with value equality, for use in comparisons and as a dictionary key. Direction
 * constants follow Y going up: Up is +Y and Down is -Y. Arithmetic with another Int2 stays
 * integral, but scaling by a float yields a Vector2.
 */
using System;
using Microsoft.Xna.Framework;

namespace Quasar.Global
{
    /// <summary>
    /// A pair of integers: a cell of a grid, or the size of one.
    /// </summary>
    public struct Int2 : IEquatable<Int2>
    {
        #region Fields

        /// <summary>
        /// Public mutable fields, so a copy of the struct can be changed without affecting the
        /// original.
        /// </summary>
        public int X;
        public int Y;

        #endregion

        #region Constants

        public static readonly Int2 Zero = new Int2(0, 0);
        public static readonly Int2 One = new Int2(1, 1);
        public static readonly Int2 UnitX = new Int2(1, 0);
        public static readonly Int2 UnitY = new Int2(0, 1);
        /// <summary>
        /// Up equals UnitY and Right equals UnitX. They are separate names for the same values.
        /// </summary>
        public static readonly Int2 Up = new Int2(0, 1);
        public static readonly Int2 Down = new Int2(0, -1);
        public static readonly Int2 Left = new Int2(-1, 0);
        public static readonly Int2 Right = new Int2(1, 0);

        #endregion

        #region Constructors

        public Int2(int x, int y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Sets both components to the value, so new Int2(3) is (3, 3).
        /// </summary>
        public Int2(int value)
            : this(value, value)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the greater of both components.
        /// </summary>
        public int Int2MaxValue()
        {
            return Math.Max(X, Y);
        }

        public static Int2 Clamp(Int2 min, Int2 max, Int2 value)
        {
            // Clamps each component on its own. Min (0, 0), max (9, 9) and value (12, -3) give (9,
            // 0).
            return new Int2(Math.Min(max.X, Math.Max(min.X, value.X)), Math.Min(max.Y, Math.Max(min.Y, value.Y)));
        }

        public bool Equals(Int2 other)
        {
            return X == other.X && Y == other.Y;
        }

        public override bool Equals(object obj)
        {
            return obj is Int2 && Equals((Int2)obj);
        }

        public override int GetHashCode()
        {
            // (1, 2) hashes to 65523. In an unchecked context, a large X wraps around instead of
            // throwing.
            return X * 65521 + Y;
        }

        public override string ToString()
        {
            // Formats (3, 4) as "{X:3 Y:4}".
            return "{X:" + X + " Y:" + Y + "}";
        }

        #endregion

        #region Operators

        public static Int2 operator +(Int2 a, Int2 b)
        {
            return new Int2(a.X + b.X, a.Y + b.Y);
        }

        public static Int2 operator -(Int2 a, Int2 b)
        {
            return new Int2(a.X - b.X, a.Y - b.Y);
        }

        /// <summary>
        /// Returns floats, so (3, 5) * 0.5f is the Vector2 (1.5, 2.5).
        /// </summary>
        public static Vector2 operator *(Int2 a, float scale)
        {
            return new Vector2(a.X * scale, a.Y * scale);
        }

        /// <summary>
        /// Both operators go through Equals, so they always agree with it and with GetHashCode.
        /// </summary>
        public static bool operator ==(Int2 a, Int2 b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Int2 a, Int2 b)
        {
            return !a.Equals(b);
        }

        #endregion
    }
}
