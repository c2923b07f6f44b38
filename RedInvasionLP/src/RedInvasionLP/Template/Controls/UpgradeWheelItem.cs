/*
 * Draws the upgrade wheel from the UpgradeWheel control's state. The constructor lays out the
 * fixed meshes once: a background square, one icon per wheel slot evenly spaced on a circle, and
 * the title, price and description texts. DoUpdate copies the wheel's visibility, options, hover
 * index and selected option into those meshes each frame before the base update.
 */
using System;
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.GameUtils.Meshes;
using Quasar.Global;
using Quasar.Meshes;
using Quasar.Meshes.Text;

namespace RedInvasionLP.Template.Controls
{
    /// <summary>
    /// Draws the upgrade wheel: the turrets on offer around a circle, the one pointed at highlighted, and its
    /// title, price and description in the middle.
    /// </summary>
    class UpgradeWheelItem : RenderItem
    {
        /// <summary>
        /// Icon centres lie on this circle around the item's origin. The background is 2*200+96+40
        /// = 536 wide, so half of it is 268 = 200 + 48 (half an icon) + 20 of margin.
        /// </summary>
        const float Radius = 200;
        const float IconSize = 96;

        UpgradeWheel wheel;
        /// <summary>
        /// One icon per slot, whatever the number of options; slots without an option are hidden in
        /// DoUpdate.
        /// </summary>
        Sized2DRectangleMesh[] icons = new Sized2DRectangleMesh[UpgradeWheel.ITEM_COUNT];
        TextMesh title;
        TextMesh price;
        TextBoxMesh description;

        public UpgradeWheelItem(UpgradeWheel wheel)
        {
            this.wheel = wheel;
            BitmapFont font = BitmapFontManager.Fonts["HUD_Small"];

            addMesh(new HUDRectangle(new Vector2(2 * Radius + IconSize + 40), Vector2.Zero));
            for (int i = 0; i < icons.Length; i++)
            {
                // Slot 0 sits at angle π/2 and each later slot is one share of the full turn less.
                // If ITEM_COUNT were 4, slot 0 would be at offset (0, 200) and slot 1 at (200, 0).
                float angle = MathHelper.PiOver2 - i * MathHelper.TwoPi / UpgradeWheel.ITEM_COUNT;
                // Created with no texture; DoUpdate sets the texture of each slot that has an
                // option.
                icons[i] = new Sized2DRectangleMesh(new Vector2(IconSize), (Microsoft.Xna.Framework.Graphics.Texture2D)null);
                icons[i].Offset = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * Radius;
                addMesh(icons[i]);
            }

            title = new TextMesh(BitmapFontManager.Fonts["HUD_Big"], new TextDrawProperties(new Vector2(0, 50), HorizontalAlignment.Center), 32);
            addMesh(title);
            price = new TextMesh(font, new TextDrawProperties(new Vector2(0, 15), HorizontalAlignment.Center), 16, true);
            price.Diffuse = new Vector3(1f, 0.9f, 0f);
            addMesh(price);
            description = new TextBoxMesh(font, new TextBoxDrawProperties(HorizontalAlignment.Center, new Vector2(260, 120), 0.8f, VerticalAlignment.Top, new Vector2(0, -60)), 256, true);
            addMesh(description);
        }

        protected override void DoUpdate()
        {
            Visible = wheel.Visible;
            if (Visible)
            {
                for (int i = 0; i < icons.Length; i++)
                {
                    // Options are matched to slots by their position in Options.Values. A slot
                    // past Count is made transparent but keeps its last texture.
                    bool used = i < wheel.Options.Count;
                    icons[i].Alpha = used ? 1 : 0;
                    if (used)
                        icons[i].Texture = wheel.Options.Values[i].Texture;
                    // The hovered slot is tinted gold and the others blue-grey.
                    icons[i].Diffuse = i == wheel.HoverIndex ? new Vector3(1f, 0.85f, 0.2f) : new Vector3(0.5f, 0.6f, 0.7f);
                }

                UpgradeWheel.Option option = wheel.SelectedOptionValue;
                title.Text = option != null ? option.Title : "";
                // The builders are emptied and refilled every frame. For example, a price of 250
                // reads "250$". With no option selected, all three texts are empty.
                price.StringBuilder.Length = 0;
                description.StringBuilder.Length = 0;
                if (option != null)
                {
                    price.StringBuilder.AppendNumber(option.Price);
                    price.StringBuilder.Append('$');
                    description.StringBuilder.Append(option.Description);
                }
            }
            // While the wheel is hidden, the texts and icons keep their last values until it is
            // shown again.
            base.DoUpdate();
        }
    }
}
