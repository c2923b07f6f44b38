using System;
using System.Globalization;
using System.Text;

namespace Quasar.Global
{
    public enum AppendNumberOptions
    {
        None,
        /// <summary>Writes a plus sign before positive numbers.</summary>
        PositiveSign,
        /// <summary>Rounds the number to a whole one.</summary>
        RoundAppend
    }

    /// <summary>
    /// Writes numbers into the string builders of the texts drawn each frame.
    /// </summary>
    public static class StringBuilderExtensions
    {
        /// <summary>
        /// Uses the invariant culture, so the digits look the same whatever the machine's locale.
        /// </summary>
        public static StringBuilder AppendNumber(this StringBuilder builder, int number)
        {
            return builder.Append(number.ToString(CultureInfo.InvariantCulture));
        }

        public static StringBuilder AppendNumber(this StringBuilder builder, int number, AppendNumberOptions options)
        {
            // Zero and negative numbers get no plus sign; negatives keep their own minus.
            if (options == AppendNumberOptions.PositiveSign && number > 0)
                builder.Append('+');
            return builder.AppendNumber(number);
        }

        /// <summary>
        /// Writes the number with up to two decimals.
        /// </summary>
        public static StringBuilder AppendNumber(this StringBuilder builder, float number)
        {
            // Drops trailing zeros: 3.14159 gives "3.14", 2.5 gives "2.5", 2.0 gives "2".
            return builder.Append(number.ToString("0.##", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Writes the number with at least the given digits before the point.
        /// </summary>
        public static StringBuilder AppendNumber(this StringBuilder builder, float number, int digits, AppendNumberOptions options)
        {
            // RoundAppend never writes a plus sign. Math.Round rounds halves to even, so 2.5 gives
            // 2 and 3.5 gives 4.
            if (options == AppendNumberOptions.RoundAppend)
                number = (float)Math.Round(number);
            else if (options == AppendNumberOptions.PositiveSign && number > 0)
                builder.Append('+');
            // At least one digit always comes before the point. With digits 2, 5.5 gives "05.5";
            // with digits 0, 0.5 gives "0.5".
            return builder.Append(number.ToString(new string('0', Math.Max(digits, 1)) + ".##", CultureInfo.InvariantCulture));
        }
    }
}
