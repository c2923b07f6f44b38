using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Quasar.GameUtils.Storage;
using Quasar.Global;

namespace Quasar.GameUtils.Scores
{
    /// <summary>
    /// Keeps the scores of the game: the ones made here and the ones received from others. New scores wait until
    /// tasks may start, then join the tables of each period and are saved a moment later. The scores are loaded
    /// from the game's storage container (or the first player's) at the first update.
    /// </summary>
    public abstract class ScoreManager<T> : IDisposable where T : Highscore, IEquatable<T>, IComparable<T>, new()
    {
        /// <summary>
        /// Milliseconds from the last change to the save. Since each change restarts it, a burst of
        /// new scores is saved once.
        /// </summary>
        private const long SaveDelay = 2000;

        #region Fields

        protected bool storeGlobalData;
        protected bool dataLoaded;

        private ScoreOrganizer<T> organizer;
        private List<T> userScores = new List<T>();
        private List<T> pendingNewScores = new List<T>();
        private List<T> pendingRemoveScores = new List<T>();
        /// <summary>
        /// One table per period, indexed by (int)ScorePeriod. COUNT_ gives the size.
        /// </summary>
        private List<T>[] aggregates = new List<T>[(int)ScorePeriod.COUNT_];
        private List<T>[] localAggregates = new List<T>[(int)ScorePeriod.COUNT_];

        #endregion

        protected ScoreManager(ScoreOrganizer<T> organizer)
        {
            this.organizer = organizer;
            for (int i = 0; i < aggregates.Length; i++)
            {
                aggregates[i] = new List<T>();
                localAggregates[i] = new List<T>();
            }
        }

        #region Properties

        /// <summary>
        /// The file of the scores in the storage container.
        /// </summary>
        protected virtual string FileName { get { return "highscores.txt"; } }

        /// <summary>
        /// Every score known, made here or received.
        /// </summary>
        public List<T> UserScores { get { return userScores; } }

        public List<T> PendingNewScores { get { return pendingNewScores; } }

        public List<T> PendingRemoveScores { get { return pendingRemoveScores; } }

        /// <summary>
        /// The ids of the load, save and sort running now; 0 when none runs. They run within an update.
        /// </summary>
        public int LoadTaskId { get; private set; }
        public int SaveTaskId { get; private set; }
        public int SortTaskId { get; private set; }

        public bool AreTasksRunning { get { return LoadTaskId != 0 || SaveTaskId != 0 || SortTaskId != 0; } }

        public bool AreNewScoresPending { get { return pendingNewScores.Count > 0 || pendingRemoveScores.Count > 0; } }

        /// <summary>
        /// Whether the scores will be saved when SaveRefreshTime (milliseconds) runs out.
        /// </summary>
        public bool SaveSoon { get; private set; }
        public long SaveRefreshTime { get; private set; }

        public bool AggregateScoresPending { get; private set; }

        /// <summary>
        /// Whether the pending scores may join the tables now.
        /// </summary>
        protected virtual bool CanStartTasks { get { return true; } }

        #endregion

        #region Scores

        public T CreateEmptyHighScore()
        {
            return new T();
        }

        public void AddScore(T score)
        {
            // The score joins UserScores at an update where CanStartTasks holds. A duplicate is
            // dropped then.
            pendingNewScores.Add(score);
        }

        /// <summary>
        /// The table of the period: the best score of each gamer, best first.
        /// </summary>
        public List<T> AggregateHighscores(ScorePeriod period)
        {
            // Each aggregation replaces the list, so a reference the caller keeps goes stale.
            return aggregates[(int)period];
        }

        /// <summary>
        /// The table of the period of the scores made here.
        /// </summary>
        public List<T> LocalAggregateHighscores(ScorePeriod period)
        {
            return localAggregates[(int)period];
        }

        private void Aggregate()
        {
            // The sort is set and cleared within this call.
            SortTaskId = 1;
            // Local tables are built from the local scores only, ranked the same way as the rest.
            List<T> local = userScores.FindAll(s => s.IsLocal);
            for (int i = 0; i < aggregates.Length; i++)
            {
                aggregates[i] = organizer.Organize(userScores, (ScorePeriod)i, DateTime.Now);
                localAggregates[i] = organizer.Organize(local, (ScorePeriod)i, DateTime.Now);
            }
            AggregateScoresPending = false;
            SortTaskId = 0;
        }

        #endregion

        public virtual void Update()
        {
            if (!dataLoaded)
            {
                // The first update only loads. Scores added meanwhile stay pending until the next
                // update.
                Load();
                return;
            }

            if (AreNewScoresPending && CanStartTasks)
            {
                bool changed = false;
                foreach (T score in pendingNewScores)
                {
                    // Scores already known by T's equality are skipped, so merging the same scores
                    // twice adds nothing.
                    if (!userScores.Contains(score))
                    {
                        userScores.Add(score);
                        changed = true;
                    }
                }
                foreach (T score in pendingRemoveScores)
                    changed |= userScores.Remove(score);
                pendingNewScores.Clear();
                pendingRemoveScores.Clear();
                if (changed)
                {
                    AggregateScoresPending = true;
                    SaveSoon = true;
                    // Each change restarts the delay, putting the save off until changes stop for
                    // SaveDelay.
                    SaveRefreshTime = SaveDelay;
                }
            }

            if (AggregateScoresPending)
                Aggregate();

            if (SaveSoon)
            {
                // Counted down by the frame's interval. The save runs at the first update at or
                // past zero.
                SaveRefreshTime -= Timer.DefaultTimer.LastInterval;
                if (SaveRefreshTime <= 0)
                    Save();
            }
        }

        #region Storage

        private void Exec(Action<StorageContainer, object> job)
        {
            // Global data goes to the game's container. Otherwise it goes to player one's
            // container.
            if (storeGlobalData)
                StorageManager.Instance.ExecGame(job, null);
            else
                StorageManager.Instance.Exec(PlayerIndex.One, job, null, StorageManager.IOType.SYNC);
        }

        /// <summary>
        /// Each line of the file: L (made here) or R, the score's text, and its check sum.
        /// </summary>
        private void Load()
        {
            LoadTaskId = 1;
            Exec((container, p) =>
            {
                // With no device or no file yet, nothing is loaded, and the manager still counts
                // as loaded afterwards.
                if (container == null || !container.FileExists(FileName))
                    return;
                using (StreamReader reader = new StreamReader(container.OpenFile(FileName, FileMode.Open)))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        string[] parts = line.Split('|');
                        T score = new T();
                        // A line is kept only if it has exactly three parts, decodes, matches its
                        // check sum and is not already known. Other lines are skipped without
                        // error.
                        if (parts.Length == 3 && score.Decode(parts[1]) &&
                            score.CheckSum.ToString(CultureInfo.InvariantCulture) == parts[2] && !userScores.Contains(score))
                        {
                            // Any first part other than "L" marks a received score.
                            score.IsLocal = parts[0] == "L";
                            userScores.Add(score);
                        }
                    }
                }
            });
            dataLoaded = true;
            // The tables are built at the next update.
            AggregateScoresPending = true;
            LoadTaskId = 0;
        }

        private void Save()
        {
            SaveTaskId = 1;
            // Cleared before the write, so Dispose does not save again.
            SaveSoon = false;
            SaveRefreshTime = 0;
            Exec((container, p) =>
            {
                if (container == null)
                    return;
                // FileMode.Create replaces the whole file, so every known score is rewritten at
                // each save.
                using (StreamWriter writer = new StreamWriter(container.OpenFile(FileName, FileMode.Create)))
                {
                    foreach (T score in userScores)
                        writer.WriteLine((score.IsLocal ? "L|" : "R|") + score.Encode() + "|" + score.CheckSum.ToString(CultureInfo.InvariantCulture));
                }
            });
            SaveTaskId = 0;
        }

        #endregion

        public virtual void Dispose()
        {
            // A save still waiting out its delay is written now, so no change is lost on dispose.
            if (SaveSoon)
                Save();
        }
    }
}
