// Stand-in for XNA 4.0's Microsoft.Xna.Framework.Storage, which MonoGame lacks. A real replacement: the one local
// device is the user's data folder ($XDG_DATA_HOME or ~/.local/share)/RedInvasionLP, or the folder that the
// environment variable REDINVASION_SAVE_DIR names; a container is a folder in it.
using System;
using System.IO;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        /// <summary>
        /// Fixed true here; in XNA it turns false once the device is removed.
        /// </summary>
        public bool IsConnected { get { return true; } }

        /// <summary>
        /// The folder of the device.
        /// </summary>
        internal static string RootFolder
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("REDINVASION_SAVE_DIR");
                if (!string.IsNullOrEmpty(root))
                    return root;

                string data = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
                if (string.IsNullOrEmpty(data))
                    data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share");
                return Path.Combine(data, "RedInvasionLP");
            }
        }

        /// <summary>
        /// Shows the device selector, which picks the one local device at once.
        /// </summary>
        public static IAsyncResult BeginShowSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            return CompletedAsyncResult.Complete(new StorageDevice(), callback, state);
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return CompletedAsyncResult.Value<StorageDevice>(result);
        }

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            return CompletedAsyncResult.Complete(new StorageContainer(Path.Combine(RootFolder, displayName)), callback, state);
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return CompletedAsyncResult.Value<StorageContainer>(result);
        }
    }
}
