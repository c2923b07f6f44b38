/*
 * Shows a text overlay of the internal state of an XBLIGScoreManager, for debugging score sharing.
 * The section adds one DebugScene, which rebuilds its text from the manager on every Update. The
 * text first shows one of three things: session role and traffic when a session exists, the kind
 * of running async operation, or otherwise the backoff time. Task flags, pending score lists,
 * per-period aggregate counts and pool counters follow. ReadyToUse lets callers offer the section
 * only to one specific test gamertag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Template;
using Quasar.GameUtils.Logic;
using Quasar.GameUtils.Scores;
using Quasar.Global;
using Quasar.GameUtils.Sections;
using Quasar.GameUtils.Actions;
using Quasar.Meshes;
using Quasar.Meshes.Text;

namespace Quasar.GameUtils.XBLIG.Scores
{
    public class XBLIGDebugScoreSection<T> : ExtraSection where T : XBLIGHighscore, IEquatable<T>, IComparable<T>, new()
    {
        DebugScene scene;
        XBLIGScoreManager<T> scoreManager;
        /// <summary>
        /// True only when player one is signed in with the exact gamertag ScoreTesterTag. A missing
        /// gamer yields false instead of throwing.
        /// </summary>
        public static bool ReadyToUse
        {
            get
            {
                ISignedInGamer gamer = PlatformInterface.Instance.GetGamer(Microsoft.Xna.Framework.PlayerIndex.One);
                return gamer != null && gamer.Gamertag == "ScoreTesterTag";
            }
        }

        public XBLIGDebugScoreSection(XBLIGScoreManager<T> scoreManager)
            : base(ExtraSection.Priority.Normal)
        {
            this.scoreManager = scoreManager;
        }

        protected override void initScenes()
        {
            // The scene shares the score manager passed to the constructor.
            scene = new DebugScene(scoreManager);
            base.AddScene(scene, true);
        }

        private class DebugScene : Quasar.Scenes.Scene2D
        {
            TextBoxMesh debugText;
            XBLIGScoreManager<T> scoreManager;

            public TextBoxMesh DebugText { get { return debugText; } }

            public DebugScene(XBLIGScoreManager<T> scoreManager)
            {
                this.scoreManager = scoreManager;
                // The box spans the full GUI width and three quarters of the GUI height, aligned
                // left and top.
                debugText = new TextBoxMesh(GameTemplate.StandardFont, new TextBoxDrawProperties(HorizontalAlignment.Left, new Microsoft.Xna.Framework.Vector2(Engine.GUIWidth, Engine.GUIHeight * 0.75f), 0.75f, VerticalAlignment.Top, Microsoft.Xna.Framework.Vector2.Zero), 512, true);
                debugText.Offset = new Microsoft.Xna.Framework.Vector2(0, 0);
                this.Add(new RenderItem(debugText));
            }

            /// <summary>
            /// Appends one report in a fixed order. Only one of the session, async or backoff
            /// blocks is written, chosen in that priority, and every line after them is always
            /// written.
            /// </summary>
            private void GetState(StringBuilder sb)
            {
                // While a session exists, Async and BackoffTime are not shown, even if they are
                // set.
                if (scoreManager.Session != null)
                {
                    if (scoreManager.Session.IsHost)
                    {
                        sb.AppendLine("Hosting");
                    }
                    else
                    {
                        sb.AppendLine("Connected");
                    }
                    sb.Append("Gamers in session: ");
                    sb.AppendNumber(scoreManager.Session.AllGamers.Count);
                    sb.Append(" - Session duration:");
                    sb.AppendNumber(scoreManager.SessionDuration);
                    sb.AppendLine();
                    foreach (Microsoft.Xna.Framework.Net.LocalNetworkGamer gamer in scoreManager.Session.LocalGamers)
                    {
                        // Flags each local gamer that has incoming data waiting.
                        if (gamer.IsDataAvailable)
                        {
                            sb.Append("Local Gamer has data available");
                        }
                    }

                    sb.Append("Send pending users: ");
                    sb.AppendNumber(scoreManager.ToSend.Count);
                    sb.AppendLine();
                    // ToSend is keyed by XNA network gamer. Each entry reports how many scores are
                    // still queued for that gamer.
                    foreach (KeyValuePair<Microsoft.Xna.Framework.Net.NetworkGamer, List<T>> pair in scoreManager.ToSend)
                    {
                        sb.Append("Pending ");
                        sb.AppendNumber(pair.Value.Count);
                        sb.Append(" to ");
                        sb.Append(pair.Key.Gamertag);
                        sb.AppendLine();
                    }
                }
                else if (scoreManager.Async != null)
                {
                    // IsCreate is checked before IsJoin. If neither is set, the running operation
                    // is shown as a find.
                    if (scoreManager.IsCreate)
                    {
                        sb.AppendLine("Creating session");
                    }
                    else if (scoreManager.IsJoin)
                    {
                        sb.AppendLine("Joining session");
                    }
                    else
                    {
                        sb.AppendLine("Finding sessions");
                    }
                }
                else
                {
                    sb.Append("Backoff time:");
                    sb.AppendNumber(scoreManager.BackoffTime);
                    sb.AppendLine();
                }

                // Each of these task lines appears only when its id is nonzero.
                if (scoreManager.LoadTaskId != 0)
                {
                    sb.AppendLine("Loading data");
                }
                if (scoreManager.SaveTaskId != 0)
                {
                    sb.AppendLine("Saving data");
                }
                if (scoreManager.SortTaskId != 0)
                {
                    sb.AppendLine("Sorting data");
                }
                // The refresh time is shown only while it is positive.
                if (scoreManager.SaveRefreshTime > 0)
                {
                    sb.Append("Save refresh time: ");
                    sb.AppendNumber(scoreManager.SaveRefreshTime);
                    sb.AppendLine();
                }

                sb.Append("Pending new: ");
                sb.AppendNumber(scoreManager.PendingNewScores.Count);
                sb.Append(" - Pending removal: ");
                sb.AppendNumber(scoreManager.PendingRemoveScores.Count);
                sb.AppendLine();
                sb.Append("Aggregate scores: ");
                // Writes one count per ScorePeriod value below COUNT_, each followed by a comma.
                // For example, three periods give "a,b,c," with a trailing comma.
                for (int i = 0; i < (int)ScorePeriod.COUNT_; i++)
                {
                    sb.AppendNumber(scoreManager.AggregateHighscores((ScorePeriod) i).Count);
                    sb.Append(",");
                }
                sb.AppendLine();
                sb.Append("Local aggregate scores: ");
                for (int i = 0; i < (int)ScorePeriod.COUNT_; i++)
                {
                    sb.AppendNumber(scoreManager.LocalAggregateHighscores((ScorePeriod)i).Count);
                    sb.Append(",");
                }
                sb.AppendLine();
                sb.Append("User scores count: ");
                sb.AppendNumber(scoreManager.UserScores.Count);
                sb.AppendLine();
                if (scoreManager.SaveSoon)
                {
                    sb.AppendLine("Save pending");
                }
                if (scoreManager.AggregateScoresPending)
                {
                    sb.AppendLine("Sort pending");
                }
                sb.Append("Previous hosts: ");
                sb.AppendNumber(scoreManager.PreviousHosts.Count);
                sb.AppendLine();
                sb.Append("Pool count: ");
                // Pool<T> counters are static, so they cover every use of that pool for T in the
                // process, not only this manager's.
                sb.AppendNumber(Pool<T>.Count);
                sb.Append(" - Pool total items: ");
                sb.AppendNumber(Pool<T>.TotalItems);
                sb.AppendLine();
            }

            public override void Update()
            {
                // Setting Length to 0 reuses the text box's existing StringBuilder. The buffer is
                // refilled before base.Update runs.
                debugText.StringBuilder.Length = 0;
                GetState(debugText.StringBuilder);
                base.Update();
            }
        }
    }
}
