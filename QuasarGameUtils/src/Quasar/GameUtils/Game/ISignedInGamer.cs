using Microsoft.Xna.Framework;

namespace Quasar.GameUtils.Game
{
    /// <summary>
    /// A profile signed in on this machine, at a player index.
    /// </summary>
    public interface ISignedInGamer : IGamer
    {
        /// <summary>
        /// The controller slot the profile signed in on; it indexes PlatformInterface's gamer
        /// array.
        /// </summary>
        PlayerIndex PlayerIndex { get; }

        /// <summary>
        /// What the gamer is doing, as the platform shows it to others.
        /// </summary>
        GamerPresenceMode Presence { get; set; }
    }
}
