/*
 * Keeps one shared first-in, first-out queue of avatar descriptions for players who join later.
 * The queue is filled either with random descriptions or with the avatars of friends of signed-in
 * Live gamers. FetchDescription takes from the queue, and when nothing suitable is queued it
 * returns a newly made random description without touching the queue. InsertDescription puts a
 * description back for later reuse.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;

namespace Quasar.GameUtils.XBLIG.Avatar
{
    /// <summary>
    /// Generates avatar descriptions based on friends lists, then returns them queued for future application to newly joined players.
    /// </summary>
    public static class AvatarDescriptionManager
    {
        /// <summary>
        /// The initial capacity of 4 is only a starting size, and the queue grows past it as
        /// needed.
        /// </summary>
        private static Queue<AvatarDescription> descriptions = new Queue<AvatarDescription>(4);

        public static void PregenerateDescriptions(int neededDescriptions)
        {
            // Starting at the current count makes this a top-up: with 1 queued and 4 needed, 3 are
            // created, and if the queue already holds 4 or more nothing is added.
            for (int i = descriptions.Count; i < neededDescriptions; ++i)
            {
                descriptions.Enqueue(AvatarDescription.CreateRandom());
            }
        }

        public static void GrabFriendDescriptions(int minDescriptions, int maxDescriptions)
        {
            int numGenerated = 0;
            foreach (SignedInGamer g in Gamer.SignedInGamers)
            {
                if (g.IsSignedInToLive)
                {
                    // Any failure while listing friends or reading an avatar is swallowed, and
                    // descriptions already enqueued for this gamer stay in the queue.
                    try
                    {
                        foreach (FriendGamer friend in g.GetFriends())
                        {
                            IAsyncResult result = AvatarDescription.BeginGetFromGamer(friend, null, friend);
                            // The calling thread blocks until each friend's avatar has been read.
                            result.AsyncWaitHandle.WaitOne();
                            AvatarDescription description = AvatarDescription.EndGetFromGamer(result);
                            descriptions.Enqueue(description);
                            ++numGenerated;

                            // The limit counts friends across all signed-in gamers, so this break
                            // and the outer one below stop the whole scan.
                            if (numGenerated >= maxDescriptions)
                                break;
                        }
                    }
                    catch (Exception) { }
                }

                if (numGenerated >= maxDescriptions)
                    break;
            }

            // This top-up also counts descriptions that were queued before the call, not only
            // friend avatars gathered here.
            for (int i = descriptions.Count; i < minDescriptions; ++i)
            {
                descriptions.Enqueue(AvatarDescription.CreateRandom());
            }
        }

        public static AvatarDescription FetchDescription(bool isMale)
        {
            int count = descriptions.Count;
            // Makes one full rotation: non-matching descriptions are dequeued and re-enqueued, so
            // their order is unchanged, and the first match is removed and returned.
            for (int i = count - 1; i >= 0; --i)
            {
                AvatarDescription description = descriptions.Dequeue();
                // The body type's numeric value must be 1 when isMale is true and 0 otherwise.
                if ((int)description.BodyType == (isMale ? 1 : 0))
                    return description;

                descriptions.Enqueue(description);
            }
            
            // No queued match (or an empty queue) gives a new random avatar of the requested body
            // type.
            return AvatarDescription.CreateRandom(isMale ? AvatarBodyType.Male : AvatarBodyType.Female);
        }
        
        public static AvatarDescription FetchDescription()
        {
            // Takes the oldest queued description, whatever its body type.
            if (descriptions.Count > 0)
                return descriptions.Dequeue();

            return AvatarDescription.CreateRandom();
        }

        public static void InsertDescription(AvatarDescription description)
        {
            descriptions.Enqueue(description);
        }
    }
}
