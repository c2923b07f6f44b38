/*
 * Resolves avatar descriptions for the four local player slots and for network gamers. For a
 * signed-in local player, the gamer's own avatar is read synchronously and cached per slot. The
 * cache is tied to the SignedInGamer object, so a different gamer in the same slot causes a fresh
 * read. When no one is signed in or the read fails, a male description from
 * AvatarDescriptionManager is kept per slot, and isRandom tells the caller which case applied.
 */
using System;

using Quasar.GameUtils.Player;
using Quasar.GameUtils.XBLIG.Network;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace Quasar.GameUtils.XBLIG.Avatar
{
    public static class AvatarUtils
    {
        /// <summary>
        /// All three arrays are indexed by (int)PlayerIndex, one entry per controller slot.
        /// </summary>
        private static AvatarDescription[] randomDescriptions = new AvatarDescription[4];
        private static AvatarDescription[] loadedDescriptions = new AvatarDescription[4];
        private static SignedInGamer[] loadedGamers = new SignedInGamer[4];

        public static AvatarDescription GetAvatarDescription(PlayerIndex playerIndex)
        {
            bool dummy;
            return GetAvatarDescription(playerIndex, out dummy);
        }

        public static AvatarDescription GetAvatarDescription(PlayerIndex playerIndex, out bool isRandom)
        {
            if (Player.Player.IsSignedIn(playerIndex))
            {
                SignedInGamer gamer = Gamer.SignedInGamers[playerIndex];
                // Reference comparison: the cached description is reused only while the same gamer
                // object occupies the slot.
                if (loadedGamers[(int)playerIndex] == gamer)
                {
                    isRandom = false;
                    return loadedDescriptions[(int)playerIndex];
                }

                try
                {
                    isRandom = false;
                    IAsyncResult outstandingGet = AvatarDescription.BeginGetFromGamer(gamer, null, null);
                    // Blocks until the avatar has been read.
                    outstandingGet.AsyncWaitHandle.WaitOne();

                    loadedGamers[(int)playerIndex] = gamer;
                    loadedDescriptions[(int)playerIndex] = AvatarDescription.EndGetFromGamer(outstandingGet);
                    return loadedDescriptions[(int)playerIndex];
                }
                catch (Exception) { }
            }

            isRandom = true;
            // The fallback is chosen once per slot and then reused, so a player without an avatar
            // keeps the same look across calls.
            if (randomDescriptions[(int)playerIndex] == null)
                randomDescriptions[(int)playerIndex] = AvatarDescriptionManager.FetchDescription(true);
            return randomDescriptions[(int)playerIndex];
        }
        
        /// <summary>
        /// No caching here: each call reads the network gamer's avatar again, and each fallback
        /// takes a new description from the manager.
        /// </summary>
        public static AvatarDescription GetAvatarDescription(XBLIGNetworkGamer gamer, out bool isRandom)
        {
            if (gamer != null)
            {
                try
                {
                    isRandom = false;
                    IAsyncResult outstandingGet = AvatarDescription.BeginGetFromGamer(gamer.NetworkGamer, null, null);
                    outstandingGet.AsyncWaitHandle.WaitOne();
                    return AvatarDescription.EndGetFromGamer(outstandingGet);
                }
                catch (Exception) { }
            }

            isRandom = true;
            return AvatarDescriptionManager.FetchDescription(true);
        }

        /// <summary>
        /// Preloads avatar descriptions for all the signed-in players. 
        /// Used to avoid lag when showing avatars.
        /// </summary>
        public static void PreloadAvatarDescriptions()
        {
            // The return value is discarded, because each call is only made to fill the per-slot
            // cache.
            for (int i = 0; i < 4; ++i)
            {
                if (Player.Player.IsSignedIn((PlayerIndex)i))
                    GetAvatarDescription((PlayerIndex)i);
            }
        }
    }
}
