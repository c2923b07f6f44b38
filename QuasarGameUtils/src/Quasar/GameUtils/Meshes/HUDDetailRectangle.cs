using Microsoft.Xna.Framework;
using Quasar.Global;
using Quasar.Meshes;
using Quasar.Textures;

namespace Quasar.GameUtils.Meshes
{
    /// <summary>
    /// An inner box of a HUD panel, a shade lighter than the panel.
    /// </summary>
    public class HUDDetailRectangle : Sized2DRectangleMesh
    {
        public HUDDetailRectangle(Vector2 size)
            : base(size, TextureManager.Textures["HUD/HUDDetailRectangle"])
        {
            // Lighter than HUDRectangle's panel (0.08, 0.1, 0.14) and more see-through (0.6
            // against 0.8).
            Diffuse = new Vector3(0.2f, 0.25f, 0.32f);
            Alpha = 0.6f;
        }

        public HUDDetailRectangle(Layout2D.LayoutData layout)
            : this(layout.size)
        {
            // The layout's position becomes the offset, and its size becomes the box.
            Offset = layout.position;
        }
    }
}
