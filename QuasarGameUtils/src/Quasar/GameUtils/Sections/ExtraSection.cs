namespace Quasar.GameUtils.Sections
{
    /// <summary>
    /// A section that runs beside the game's section: under it (a background) or over it.
    /// </summary>
    public class ExtraSection : Section
    {
        public enum Priority
        {
            Background,
            Normal
        }

        private Priority priority;

        public ExtraSection(Priority priority)
        {
            this.priority = priority;
        }

        /// <summary>
        /// Set once at construction, so a section keeps its place under or over the game.
        /// </summary>
        public Priority SectionPriority { get { return priority; } }
    }
}
