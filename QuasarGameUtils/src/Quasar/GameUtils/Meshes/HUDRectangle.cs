using Microsoft.Xna.Framework;
using Quasar.GameUtils.Template;
using Quasar.Global;
using Quasar.Meshes;
using Quasar.Textures;

namespace Quasar.GameUtils.Meshes
{
    /// <summary>
    /// A panel of the HUD: a dark, half see-through box with the template's borders.
    /// </summary>
    public class HUDRectangle : BorderedRectangle
    {
        /// <summary>
        /// GameTemplate.Margins is passed for both margin arguments of the base.
        /// </summary>
        public HUDRectangle(Vector2 size, Vector2 offset)
            : base(TextureManager.Textures["HUD/HUDRectangle"], size, offset, GameTemplate.Margins, GameTemplate.Margins)
        {
            // Darker and more opaque than a HUDDetailRectangle, so detail boxes stand out on the
            // panel.
            Diffuse = new Vector3(0.08f, 0.1f, 0.14f);
            Alpha = 0.8f;
        }

        /// <summary>
        /// A panel that fills the layout box.
        /// </summary>
        public HUDRectangle(Layout2D.LayoutData layout)
            : this(layout.size, layout.position)
        {
        }
    }
}
