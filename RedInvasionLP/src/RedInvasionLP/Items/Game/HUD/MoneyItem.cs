/*
 * Shows the player's money, right-aligned and followed by '$', on a HUD rectangle. The text is
 * rebuilt only when the amount changes.
 */
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.GameUtils.Meshes;
using Quasar.Global;
using Quasar.Meshes.Text;
using RedInvasionLP.Logic.Stage;

namespace RedInvasionLP.Items.Game.HUD
{
    /// <summary>
    /// The player's money, in a HUD panel beside the lives.
    /// </summary>
    class MoneyItem : RenderItem
    {
        const int Digits = 7;

        Stage stage;
        HUDRectangle bgMesh;
        TextMesh textMesh;
        /// <summary>
        /// -1 makes the first update write the text for any non-negative amount.
        /// </summary>
        int lastMoney = -1;

        public Vector2 Size { get { return bgMesh.Size; } }

        public MoneyItem(Stage stage)
        {
            this.stage = stage;
            BitmapFont font = BitmapFontManager.Fonts["HUD_Big"];
            // Room for Digits digits plus the '$' sign, measured by the advance of '0'.
            int width = (Digits + 1) * font.CharInfo['0'].XAdvance;

            bgMesh = new HUDRectangle(new Vector2(width + 28, font.FontInfo.LineHeight), Vector2.Zero);
            addMesh(bgMesh);

            textMesh = new TextMesh(font, new TextDrawProperties(HorizontalAlignment.Right), Digits + 1, true);
            // Right-aligned text is anchored half the text width to the right of the item's
            // origin.
            textMesh.Offset = new Vector2(width * 0.5f, 0);
            textMesh.Diffuse = new Vector3(1f, 0.9f, 0f);
            addMesh(textMesh);
        }

        protected override void DoUpdate()
        {
            if (stage.Player.Money != lastMoney)
            {
                lastMoney = stage.Player.Money;
                // Clearing and refilling the mesh's StringBuilder reuses it instead of building a
                // new string each change.
                textMesh.StringBuilder.Length = 0;
                textMesh.StringBuilder.AppendNumber(lastMoney);
                textMesh.StringBuilder.Append('$');
            }
            base.DoUpdate();
        }
    }
}
