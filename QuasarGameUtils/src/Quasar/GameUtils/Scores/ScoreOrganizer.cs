/*
 * Builds a period's ranking table. PeriodStart gives the earliest time a score may have. Organize
 * keeps the scores from then on, sorts them by T's own comparison, and takes the first score of
 * each gamertag until maxScores entries are reached.
 */
using System;
using System.Collections.Generic;

namespace Quasar.GameUtils.Scores
{
    /// <summary>
    /// Makes the tables of a period: the best score of each gamer made in it, best first, up to the table's size.
    /// </summary>
    public class ScoreOrganizer<T> where T : Highscore, IComparable<T>
    {
        private int maxScores;

        public ScoreOrganizer(int maxScores)
        {
            this.maxScores = maxScores;
        }

        public static DateTime PeriodStart(ScorePeriod period, DateTime now)
        {
            switch (period)
            {
                case ScorePeriod.TODAY: return now.Date;
                // DayOfWeek counts from Sunday as 0, so a Wednesday (3) goes back 3 days to that
                // week's Sunday at midnight.
                case ScorePeriod.WEEK: return now.Date.AddDays(-(int)now.DayOfWeek);
                case ScorePeriod.MONTH: return new DateTime(now.Year, now.Month, 1);
                // ALLTIME falls here, and the earliest possible start keeps every score.
                default: return DateTime.MinValue;
            }
        }

        public List<T> Organize(IEnumerable<T> scores, ScorePeriod period, DateTime now)
        {
            DateTime start = PeriodStart(period, now);
            List<T> sorted = new List<T>();
            foreach (T score in scores)
                if (score.When >= start)
                    sorted.Add(score);
            sorted.Sort();

            List<T> table = new List<T>();
            HashSet<string> gamers = new HashSet<string>();
            foreach (T score in sorted)
            {
                // A maxScores of zero or less gives an empty table.
                if (table.Count >= maxScores)
                    break;
                // Add is false for a gamertag already seen, so each gamer keeps only their first,
                // best-ranked score.
                if (gamers.Add(score.Gamertag))
                    table.Add(score);
            }
            return table;
        }
    }
}
