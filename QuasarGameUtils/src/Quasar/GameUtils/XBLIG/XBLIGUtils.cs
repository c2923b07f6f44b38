/*
 * Helpers that check a local player's Live sign-in through the platform interface and open the
 * Guide's compose-message dialog addressed to that player's friends.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Quasar.GameUtils.XBLIG.Game;

namespace Quasar.GameUtils.XBLIG
{
    public static class XBLIGUtils
    {
        public static bool IsSignedInToLive(PlayerIndex playerIndex)
        {
            XBLIGSignedInGamer gamer = GameUtils.Game.PlatformInterface.Instance.GetGamer(playerIndex) as XBLIGSignedInGamer;
            // Null when the slot is empty or holds a gamer that is not an XBLIGSignedInGamer.
            if (gamer == null)
                return false;

            return gamer.IsSignedInToService;
        }

        public static bool SendToFriends(PlayerIndex pi, string message)
        {
            if (!IsSignedInToLive(pi))
                return false;

            // A second Guide dialog cannot be opened over a visible one.
            if (IsGuideVisible)
                return false;

            try
            {
                // The cast relies on the sign-in check above having found an XBLIGSignedInGamer in
                // this slot, and any failure returns false.
                Guide.ShowComposeMessage(pi, message, ((XBLIGSignedInGamer)XBLIGPlatformInterface.Instance.GetGamer(pi)).SignedInGamer.GetFriends());
            }
            catch (Exception) { return false; }

            return true;
        }

        public static bool IsGuideVisible { get { return Guide.IsVisible; } }
    }
}
