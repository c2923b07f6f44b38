using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Quasar.GameUtils.Game;

namespace Quasar.GameUtils.Storage
{
    /// <summary>
    /// Runs the game's reads and writes in the storage container of a player, on the storage device the player chose.
    /// A job gets a null container when the player has no device.
    /// </summary>
    public class StorageManager
    {
        #region Definitions

        /// <summary>
        /// Whether the caller waits for the job (SYNC) or lets it run when the device can (ASYNC).
        /// The local device answers at once, so both run before Exec returns.
        /// </summary>
        public enum IOType
        {
            SYNC,
            ASYNC
        }

        private struct PostedJob
        {
            public PlayerIndex PlayerIndex;
            public Action<StorageContainer, object> Job;
            public object Parameters;
            public IOType IOType;
        }

        #endregion

        #region Singleton

        private static StorageManager instance = new StorageManager();

        public static StorageManager Instance { get { return instance; } }

        #endregion

        #region Fields

        /// <summary>
        /// One device per player, four in all, indexed by (int)PlayerIndex.
        /// </summary>
        private StorageDevice[] devices = new StorageDevice[4];
        private List<PostedJob> postedJobs = new List<PostedJob>();
        private bool saveEnabled = true;

        #endregion

        #region Properties

        /// <summary>
        /// While false, posted jobs wait; they run when it is set again.
        /// </summary>
        public bool SaveEnabled
        {
            get { return saveEnabled; }
            set
            {
                saveEnabled = value;
                // Setting true runs the waiting jobs in the order posted. A job that disables
                // saving again stops the loop, and the rest keep waiting.
                while (saveEnabled && postedJobs.Count > 0)
                {
                    PostedJob posted = postedJobs[0];
                    // Removed before running, so a job that posts again is queued behind and not
                    // run twice.
                    postedJobs.RemoveAt(0);
                    Exec(posted.PlayerIndex, posted.Job, posted.Parameters, posted.IOType);
                }
            }
        }

        #endregion

        /// <summary>
        /// The container of the game's own data (its settings), on the first device.
        /// </summary>
        public string GameContainerName { get; set; }

        #region Devices

        /// <summary>
        /// The storage device the player chose, or null.
        /// </summary>
        public StorageDevice GetDevice(PlayerIndex playerIndex)
        {
            return devices[(int)playerIndex];
        }

        /// <summary>
        /// Shows the player the device selector; the choice is kept for the player and handed to the callback.
        /// </summary>
        public bool AskForDevice(PlayerIndex playerIndex, Action<StorageDevice, PlayerIndex> onSelected)
        {
            StorageDevice.BeginShowSelector(playerIndex, result =>
            {
                // Runs when the player closes the selector. A cancelled choice stores null.
                devices[(int)playerIndex] = StorageDevice.EndShowSelector(result);
                if (onSelected != null)
                    onSelected(devices[(int)playerIndex], playerIndex);
            }, null);
            // Returns true at once. The choice arrives later through the callback.
            return true;
        }

        #endregion

        #region Jobs

        /// <summary>
        /// Runs the job in the player's container.
        /// </summary>
        public void Exec(PlayerIndex playerIndex, Action<StorageContainer, object> job, object parameters, IOType ioType)
        {
            StorageDevice device = devices[(int)playerIndex];
            // With no device, or a disconnected one, the job still runs with a null container, so
            // jobs must handle null.
            if (device == null || !device.IsConnected)
            {
                job(null, parameters);
                return;
            }

            IAsyncResult result = device.BeginOpenContainer(ContainerName(playerIndex), null, null);
            // Blocks until the container opens, so the job runs before Exec returns.
            result.AsyncWaitHandle.WaitOne();
            // The container is disposed after the job, which commits its writes, so a job must not
            // keep it.
            using (StorageContainer container = device.EndOpenContainer(result))
            {
                job(container, parameters);
            }
        }

        /// <summary>
        /// Runs the job in the game's own container, on the local device.
        /// </summary>
        public void ExecGame(Action<StorageContainer, object> job, object parameters)
        {
            // The device comes from a selector for player one. A null device runs the job without
            // a container.
            IAsyncResult selected = StorageDevice.BeginShowSelector(PlayerIndex.One, null, null);
            StorageDevice device = StorageDevice.EndShowSelector(selected);
            if (device == null)
            {
                job(null, parameters);
                return;
            }
            // With no name set, the container is "Game".
            IAsyncResult result = device.BeginOpenContainer(GameContainerName ?? "Game", null, null);
            using (StorageContainer container = device.EndOpenContainer(result))
            {
                job(container, parameters);
            }
        }

        /// <summary>
        /// Runs the job now when saving is enabled, or once it is enabled again.
        /// </summary>
        public void Post(PlayerIndex playerIndex, Action<StorageContainer, object> job, object parameters, IOType ioType)
        {
            if (saveEnabled)
            {
                Exec(playerIndex, job, parameters, ioType);
                return;
            }

            PostedJob posted = new PostedJob();
            posted.PlayerIndex = playerIndex;
            posted.Job = job;
            posted.Parameters = parameters;
            posted.IOType = ioType;
            // Jobs queue in the order posted and run when SaveEnabled is set again.
            postedJobs.Add(posted);
        }

        /// <summary>
        /// Each profile keeps its data in a container named after it.
        /// </summary>
        private static string ContainerName(PlayerIndex playerIndex)
        {
            ISignedInGamer gamer = PlatformInterface.Instance != null ? PlatformInterface.Instance.GetGamer(playerIndex) : null;
            // The container follows the gamertag, so the data goes with the profile. With no
            // platform or no gamer, the name comes from the index, and PlayerIndex.Two gives
            // "Player2".
            return gamer != null ? gamer.Gamertag : "Player" + ((int)playerIndex + 1);
        }

        #endregion
    }
}
