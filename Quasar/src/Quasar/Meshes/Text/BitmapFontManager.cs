using Microsoft.Xna.Framework.Graphics;

using Quasar.Managers;


namespace Quasar.Meshes.Text
{
    /// <summary>
    /// Uses the resource manager approach to cache BMFonts as they are being loaded.
    /// </summary>
    public class BitmapFontManager : ResourceManager<BitmapFont>
    {
        private static BitmapFontManager fonts = new BitmapFontManager();

        /// <summary>
        /// The fonts by name, from Content/Fonts/&lt;name&gt;.fnt.
        /// </summary>
        public static BitmapFontManager Fonts { get { return fonts; } }

        private BitmapFontManager()
            : base("Fonts/")
        {
        }

        protected override BitmapFont loadItem(string path)
        {
            // The name is looked up under the content root, so "Fonts/Title" maps to
            // Fonts/Title.fnt there. A missing file gives null rather than throwing.
            string file = System.IO.Path.Combine(Global.Engine.ContentManager.RootDirectory, path + ".fnt");
            return System.IO.File.Exists(file) ? new BitmapFont(file) : null;
        }

        #region Protected

        protected override string createDefaultItem(string directory, string name)
        {
            // There is no default font, so a font that can't be loaded comes back as null.
            return null;
        }

        #endregion
    }
}
