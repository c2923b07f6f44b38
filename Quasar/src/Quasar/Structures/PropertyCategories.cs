namespace Quasar.Structures
{
    /// <summary>
    /// The categories under which the editors show the properties of the engine's objects.
    /// </summary>
    public static class PropertyCategories
    {
        /// <summary>
        /// The editors show these strings as category titles.
        /// </summary>
        public const string Data = "Data";
        public const string Misc = "Misc";
    }
}
