/*
 * A highscore carrying one long Score on top of the base fields. It appends the score as a third
 * semicolon-separated field in the text encoding, mixes it into the checksum, writes it after the
 * base binary fields, and orders scores by value before falling back to the base comparison.
 */
using System;

using System.Text;
using System.IO;

using Quasar.GameUtils.Scores;
using Quasar.Global;

namespace Quasar.GameUtils.XBLIG.Scores
{
    public class XBLIGSimpleHighscore : XBLIGHighscore, IEquatable<XBLIGSimpleHighscore>, IComparable<XBLIGSimpleHighscore>, ISimpleHighscore
    {
        /// <summary>
        /// Decoding needs at least three fields, with the score at index 2.
        /// </summary>
        public new const int ComponentNumber = 3;

        public long Score;

        public XBLIGSimpleHighscore(string gamertag, long score, DateTime when, bool isLocal)
            : base(gamertag, when, isLocal)
        {
            Score = score;
        }

        public XBLIGSimpleHighscore() { }

        long ISimpleHighscore.Score
        {
            get { return Score; }
        }

        protected override void DoEncode(StringBuilder sb)
        {
            base.DoEncode(sb);
            sb.Append(';');
            sb.AppendNumber(Score);
        }

        protected override bool DoDecode(string[] data)
        {
            if (data.Length < ComponentNumber)
                return false;

            // The score is parsed before the base decodes its own fields, so Score stays set even
            // if the base returns false.
            Score = GameMath.ParseLong(data[2]);

            return base.DoDecode(data);
        }

        public override long CheckSum
        {
            get
            {
                // Each point of score adds 314 to the base checksum, so a score of 10 adds 3140.
                return base.CheckSum + (Score * 314);
            }
        }

        public override void Write(BinaryWriter wr)
        {
            base.Write(wr);

            wr.Write(Score);
        }

        public override bool Read(BinaryReader rd)
        {
            // Fields are read in the order Write emits them: the base fields first, then the
            // score.
            base.Read(rd);

            Score = rd.ReadInt64();

            return true;
        }

        /// <summary>
        /// Higher scores sort first unless ReverseOrder is set, and a null argument sorts after
        /// this score. Equal scores fall back to the base comparison.
        /// </summary>
        public int CompareTo(XBLIGSimpleHighscore sh)
        {
            if (sh == null)
                return -1;
            else if (sh.Score > Score)
                return ReverseOrder ? -1 : 1;
            else if (sh.Score < Score)
                return ReverseOrder ? 1 : -1;
            else
                return base.CompareTo(sh);
        }

        /// <summary>
        /// Two scores are equal only if their Score values match and the base fields also compare
        /// equal.
        /// </summary>
        public bool Equals(XBLIGSimpleHighscore sh)
        {
            return sh != null && sh.Score == Score && base.Equals(sh);
        }
    }
}
