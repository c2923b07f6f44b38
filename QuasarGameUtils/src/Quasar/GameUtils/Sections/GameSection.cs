namespace Quasar.GameUtils.Sections
{
    /// <summary>
    /// A section the game switches to, known by its id.
    /// </summary>
    public class GameSection : Section
    {
        private int id;

        public GameSection(int id)
        {
            this.id = id;
        }

        /// <summary>
        /// The id the game switches by. TextSection uses -1.
        /// </summary>
        public int Id { get { return id; } }
    }
}
