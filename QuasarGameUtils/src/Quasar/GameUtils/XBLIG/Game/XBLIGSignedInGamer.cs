using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Quasar.GameUtils.Game;

namespace Quasar.GameUtils.XBLIG.Game
{
    /// <summary>
    /// A profile signed in to the Xbox, for the platform interface.
    /// </summary>
    public class XBLIGSignedInGamer : XBLIGGamer, ISignedInGamer
    {
        SignedInGamer signedInGamer;
        /// <summary>
        /// Kept only in this object. Setting it does not change the profile's presence here.
        /// </summary>
        GamerPresenceMode presence;

        public SignedInGamer SignedInGamer { get { return signedInGamer; } }

        /// <summary>
        /// The same object goes to the base, so Gamer and SignedInGamer refer to one profile.
        /// </summary>
        public XBLIGSignedInGamer(SignedInGamer signedInGamer)
            : base(signedInGamer)
        {
            this.signedInGamer = signedInGamer;
        }

        #region ISignedInGamer Members

        public PlayerIndex PlayerIndex { get { return signedInGamer.PlayerIndex; } }

        public GamerPresenceMode Presence { get { return presence; } set { presence = value; } }

        #endregion

        /// <summary>
        /// Whether the profile is signed in to Xbox LIVE, not only on this machine.
        /// </summary>
        public bool IsSignedInToService { get { return signedInGamer.IsSignedInToLive; } }
    }
}
