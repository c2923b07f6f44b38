/*
 * Displays a layout's title as large left-aligned text in the title colour. It copies layout.Title
 * again on every update, so a changed title shows at once.
 */
using Quasar.Items;
using Quasar.Items._2D;
using Microsoft.Xna.Framework;
using Quasar.Global;
using Quasar.Textures;
using Quasar.GameUtils.Template;
using Quasar.GUI;
using Quasar.Meshes.Text;

namespace RedInvasionLP.Template
{
    class ExtendedLayoutTitle : BasicText
    {
        Layout layout;

        public ExtendedLayoutTitle(Layout layout)
            : base(ExtendedGameTemplate.HUDBigFont, new TextDrawProperties(1, Vector2.Zero, HorizontalAlignment.Left), 50)
        {
            // Placed left of centre based on the GUI width; at a width of 1280, X works out to
            // -526.5.
            Transform.Translation = new Vector3(-Engine.GUIWidth * 0.25f + 230f - 437f + 0.5f, Engine.GUIHeight * 0.35f + 0.5f, 0);
            
            this.layout = layout;

            Text = layout.Title;
            Diffuse = GameTemplate.TitleColor;
        }

        protected override void DoUpdate()
        {
            Text = layout.Title;
            base.DoUpdate();
        }
    }
}
