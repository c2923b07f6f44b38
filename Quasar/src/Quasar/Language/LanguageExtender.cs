namespace Quasar.Language
{
    /// <summary>
    /// Translates text keys through the LanguageManager.
    /// </summary>
    public static class LanguageExtender
    {
        /// <summary>
        /// Returns the text of the key, or the key itself when no text has it.
        /// </summary>
        public static string Translate(this string key)
        {
            string text;
            // A null key skips the lookup, because a dictionary throws on a null key, and comes
            // back as null.
            if (key != null && LanguageManager.Texts.TryGetValue(key, out text))
                return text;
            return key;
        }
    }
}
