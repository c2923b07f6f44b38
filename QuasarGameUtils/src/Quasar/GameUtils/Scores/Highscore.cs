using System;
using System.Globalization;
using System.Text;
using Quasar.Global;

namespace Quasar.GameUtils.Scores
{
    /// <summary>
    /// COUNT_ is not a period. It is the number of periods, and sizes the per-period arrays.
    /// </summary>
    public enum ScorePeriod
    {
        TODAY,
        WEEK,
        MONTH,
        ALLTIME,
        COUNT_
    }

    /// <summary>
    /// A score that has a value to rank by.
    /// </summary>
    public interface ISimpleHighscore
    {
        long Score { get; }
    }

    /// <summary>
    /// A score of a gamer at a time, made on this machine or received from another. It is written to the save
    /// file as its components separated by ';'.
    /// </summary>
    public abstract class Highscore
    {
        /// <summary>
        /// The components of the base score: the gamertag and the time.
        /// </summary>
        public const int ComponentNumber = 2;

        /// <summary>
        /// Whether lower scores rank first.
        /// </summary>
        public static bool ReverseOrder;

        /// <summary>
        /// Holds the gamertag padded with '\0' to 21 chars. A longer gamertag is cut here but kept
        /// whole in Gamertag.
        /// </summary>
        protected char[] gamerChars = new char[21];
        private string gamertag = "";

        protected Highscore(string gamertag, DateTime when, bool isLocal)
        {
            this.gamertag = gamertag;
            When = when;
            IsLocal = isLocal;
            UpdateCharsFromGamer();
        }

        protected Highscore()
        {
        }

        public string Gamertag { get { return gamertag; } }

        public DateTime When { get; protected set; }

        /// <summary>
        /// Whether the score was made on this machine.
        /// </summary>
        public bool IsLocal { get; set; }

        /// <summary>
        /// Whether the score is a placeholder that is never sent.
        /// </summary>
        public bool IsFake { get; set; }

        private void UpdateCharsFromGamer()
        {
            Array.Clear(gamerChars, 0, gamerChars.Length);
            // Clears first so that a shorter gamertag leaves no chars of the previous one.
            gamertag.CopyTo(0, gamerChars, 0, Math.Min(gamertag.Length, gamerChars.Length));
        }

        protected void UpdateGamerFromChars()
        {
            // Drops the '\0' padding left by UpdateCharsFromGamer.
            gamertag = new string(gamerChars).TrimEnd('\0');
        }

        #region Text

        public string Encode()
        {
            StringBuilder sb = new StringBuilder();
            DoEncode(sb);
            return sb.ToString();
        }

        public bool Decode(string text)
        {
            return DoDecode(text.Split(';'));
        }

        protected virtual void DoEncode(StringBuilder sb)
        {
            // ';' separates the components, so it is removed from the gamertag, and the decoded
            // name lacks it.
            sb.Append(gamertag.Replace(";", ""));
            sb.Append(';');
            // Ticks are written in the invariant culture so the file reads back the same on any
            // locale.
            sb.Append(When.Ticks.ToString(CultureInfo.InvariantCulture));
        }

        protected virtual bool DoDecode(string[] data)
        {
            // Fewer than two components fails the decode. Extra ones are left to subclasses.
            if (data.Length < ComponentNumber)
                return false;
            gamertag = data[0];
            When = new DateTime(GameMath.ParseLong(data[1]));
            UpdateCharsFromGamer();
            return true;
        }

        /// <summary>
        /// A sum of the score's values, that tells a damaged saved score.
        /// </summary>
        public virtual long CheckSum
        {
            get
            {
                // Ticks are taken mod 1000003, then each char folds in as sum*31+c. For example,
                // remainder 5 and "AB" give 5*31+65=220, then 220*31+66=6886. A long gamertag can
                // overflow the long, which C# wraps by default.
                long sum = When.Ticks % 1000003;
                foreach (char c in gamertag)
                    sum = sum * 31 + c;
                return sum;
            }
        }

        #endregion

        /// <summary>
        /// The older of two equal scores ranks first.
        /// </summary>
        public int CompareTo(Highscore other)
        {
            return When.CompareTo(other.When);
        }

        public bool Equals(Highscore other)
        {
            // Scores match on gamertag and time alone. IsLocal and IsFake are not compared.
            return other != null && other.gamertag == gamertag && other.When == When;
        }
    }
}
