using Microsoft.Xna.Framework;
using Quasar.GameUtils.Game;

namespace Quasar.GameUtils.Player
{
    /// <summary>
    /// The players of the game, as the platform knows them.
    /// </summary>
    public static class Player
    {
        public static bool IsSignedIn(PlayerIndex playerIndex)
        {
            // A player counts as signed in when the platform has a gamer for the index.
            return PlatformInterface.Instance.GetGamer(playerIndex) != null;
        }

        /// <summary>
        /// Shows what the players are doing to others.
        /// </summary>
        public static void SetPresence(GamerPresenceMode presence)
        {
            // Every signed-in gamer gets the same presence. With no one signed in, nothing is set.
            foreach (ISignedInGamer gamer in PlatformInterface.Instance.SignedGamers)
            {
                gamer.Presence = presence;
            }
        }
    }
}
