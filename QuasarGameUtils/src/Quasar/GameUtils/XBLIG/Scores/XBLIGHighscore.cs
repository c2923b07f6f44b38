/*
 * Gives Highscore a fixed binary form that packet writers and readers can carry. Write emits the
 * timestamp ticks and then 21 characters of gamerChars. Read consumes the same fields in the same
 * order, marks the score as neither local nor fake, and rebuilds the gamertag from those
 * characters. Subclasses append their own fields after calling the base method.
 */
using System;

using System.IO;

using Quasar.GameUtils.Scores;
using Quasar.Global;

namespace Quasar.GameUtils.XBLIG.Scores
{
    public abstract class XBLIGHighscore : Highscore
    {
        protected XBLIGHighscore(string gamertag, DateTime when, bool isLocal)
            : base(gamertag, when, isLocal)
        { }

        protected XBLIGHighscore()
        { }

        public virtual void Write(BinaryWriter wr)
        {
            wr.Write(When.Ticks);

            wr.Write(gamerChars, 0, 21);
        }

        public virtual bool Read(BinaryReader rd)
        {
            IsLocal = false;
            IsFake = false;

            When = new DateTime(rd.ReadInt64());

            rd.Read(gamerChars, 0, 21);
            UpdateGamerFromChars();

            return true;
        }
    }
}
