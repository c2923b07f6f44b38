using Microsoft.Xna.Framework.Graphics;

using Quasar.Managers;
using Quasar.Graphics;


namespace Quasar.Meshes.Text
{
    /// <summary>
    /// Uses the resource manager approach to cache BMFonts as they are being loaded.
    /// </summary>
    public class BitmapFontManager : ResourceManager<BitmapFont>
    {
        #region Protected

        protected override string createDefaultItem(string m, string n)
        {
            return null;
        }

        #endregion
    }
}
