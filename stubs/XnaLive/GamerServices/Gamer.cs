// Stand-in for XNA 4.0's Microsoft.Xna.Framework.GamerServices gamers (Xbox LIVE profiles), which MonoGame lacks.
// Profiles are made by Guide.ShowSignIn; none is signed in when the program starts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class Gamer
    {
        static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection();

        string gamertag;

        public static SignedInGamerCollection SignedInGamers { get { return signedInGamers; } }

        public string Gamertag { get { return gamertag; } }

        protected Gamer(string gamertag)
        {
            this.gamertag = gamertag;
        }

        /// <summary>
        /// Gives a new, empty GamerProfile on each call. XNA's profile carries data fetched for the
        /// gamer, such as the gamerscore and motto, but this stub has none of it.
        /// </summary>
        public GamerProfile GetProfile()
        {
            return new GamerProfile();
        }
    }

    /// <summary>
    /// A profile's public data; its picture is a blank placeholder.
    /// </summary>
    public class GamerProfile : IDisposable
    {
        /// <summary>
        /// XNA fetches the gamer's own picture; here every profile gives a new read-only stream
        /// over these same bytes.
        /// </summary>
        static readonly byte[] blankPicture = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGP4DwQACfsD/fteaysAAAAASUVORK5CYII=");

        public Stream GetGamerPicture()
        {
            return new MemoryStream(blankPicture, false);
        }

        public void Dispose()
        {
        }
    }

    public class GamerPrivileges
    {
        internal GamerPrivileges(bool online)
        {
            AllowOnlineSessions = online;
        }

        /// <summary>
        /// No profile of this stand-in may buy: there is no marketplace.
        /// </summary>
        public bool AllowPurchaseContent { get { return false; } }

        /// <summary>
        /// Profiles signed in to this stand-in's LIVE may play online sessions.
        /// </summary>
        public bool AllowOnlineSessions { get; private set; }
    }

    public class FriendGamer : Gamer
    {
        FriendGamer(string gamertag)
            : base(gamertag)
        {
        }
    }

    /// <summary>
    /// A profile's friends; this stand-in's LIVE has no friends lists.
    /// </summary>
    public class FriendCollection : List<FriendGamer>
    {
    }

    public class SignedInGamer : Gamer
    {
        public static event EventHandler<SignedInEventArgs> SignedIn;
        public static event EventHandler<SignedOutEventArgs> SignedOut;

        PlayerIndex playerIndex;
        bool isSignedInToLive;
        GamerPrivileges privileges;

        public PlayerIndex PlayerIndex { get { return playerIndex; } }

        public bool IsSignedInToLive { get { return isSignedInToLive; } }

        public GamerPrivileges Privileges { get { return privileges; } }

        internal SignedInGamer(string gamertag, PlayerIndex playerIndex, bool isSignedInToLive)
            : base(gamertag)
        {
            this.playerIndex = playerIndex;
            this.isSignedInToLive = isSignedInToLive;
            privileges = new GamerPrivileges(isSignedInToLive);
        }

        public FriendCollection GetFriends()
        {
            // Each call gives a new empty list, whereas XNA fills it from the profile's friends
            // list.
            return new FriendCollection();
        }

        internal static void RaiseSignedIn(SignedInGamer gamer)
        {
            if (SignedIn != null)
                SignedIn(null, new SignedInEventArgs(gamer));
        }

        internal static void RaiseSignedOut(SignedInGamer gamer)
        {
            if (SignedOut != null)
                SignedOut(null, new SignedOutEventArgs(gamer));
        }
    }

    public class SignedInGamerCollection : IEnumerable<SignedInGamer>
    {
        readonly SignedInGamer[] gamers = new SignedInGamer[4];

        /// <summary>
        /// The profile signed in at the index, or null.
        /// </summary>
        public SignedInGamer this[PlayerIndex index] { get { return gamers[(int)index]; } }

        public int Count
        {
            get
            {
                int count = 0;
                foreach (SignedInGamer gamer in this)
                    count++;
                return count;
            }
        }

        internal void Set(PlayerIndex index, SignedInGamer gamer)
        {
            gamers[(int)index] = gamer;
        }

        public IEnumerator<SignedInGamer> GetEnumerator()
        {
            foreach (SignedInGamer gamer in gamers)
                if (gamer != null)
                    yield return gamer;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class SignedInEventArgs : EventArgs
    {
        SignedInGamer gamer;

        public SignedInGamer Gamer { get { return gamer; } }

        public SignedInEventArgs(SignedInGamer gamer)
        {
            this.gamer = gamer;
        }
    }

    public class SignedOutEventArgs : EventArgs
    {
        SignedInGamer gamer;

        public SignedInGamer Gamer { get { return gamer; } }

        public SignedOutEventArgs(SignedInGamer gamer)
        {
            this.gamer = gamer;
        }
    }
}
