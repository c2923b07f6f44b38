namespace Quasar.GameUtils.Game
{
    /// <summary>
    /// A gamer of the platform: a profile, local or met in a session.
    /// </summary>
    public interface IGamer
    {
        /// <summary>
        /// The gamer's name as the platform shows it.
        /// </summary>
        string Gamertag { get; }
    }
}
