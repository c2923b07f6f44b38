namespace Quasar.GameUtils.Game
{
    /// <summary>
    /// What a gamer is doing in the game.
    /// </summary>
    public enum GamerPresenceMode
    {
        /// <summary>
        /// Set through ISignedInGamer.Presence, which the platform shows to others.
        /// </summary>
        InMenu,
        SettingsMenu,
        ViewingExtras,
        CampaignWorldSelection,
        Playing,
        GoodGame
    }
}
