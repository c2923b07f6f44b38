namespace Quasar.GameUtils.Audio
{
    /// <summary>
    /// Plays the songs of a song list of the XACT sound bank, one after another, at the music volume.
    /// The game ships no music: a song list plays silence, but it starts, stops and keeps its volume.
    /// </summary>
    public class XACTJukebox
    {
        /// <summary>
        /// One jukebox for the whole game, made when the class is first used.
        /// </summary>
        private static XACTJukebox instance = new XACTJukebox();

        public static XACTJukebox Instance { get { return instance; } }

        private float volume = 1;

        /// <summary>
        /// The song list playing, or null.
        /// </summary>
        public string CurrentSonglist { get; private set; }

        /// <summary>
        /// The volume of the jukebox under the music volume, from 0 to 1.
        /// </summary>
        public float Volume { get { return volume; } set { volume = value; UpdateVolume(); } }

        /// <summary>
        /// The volume the songs play at.
        /// </summary>
        public float PlayingVolume { get; private set; }

        /// <summary>
        /// Recomputes the playing volume as well, so a music volume changed since the last start
        /// takes effect.
        /// </summary>
        public void StartSonglist(string name)
        {
            CurrentSonglist = name;
            UpdateVolume();
        }

        /// <summary>
        /// Only clears the song list; Volume and PlayingVolume keep their values.
        /// </summary>
        public void Stop()
        {
            CurrentSonglist = null;
        }

        /// <summary>
        /// Applies the music volume of the settings.
        /// </summary>
        public void UpdateVolume()
        {
            // Example: a jukebox volume of 0.5 under a music volume of 0.8 plays at 0.4.
            PlayingVolume = volume * Quasar.Audio.MusicVolume;
        }
    }
}
