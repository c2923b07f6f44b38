/*
 * Builds the dialog's meshes once, from the Dialog passed in. They are a HUD box centred on the
 * node, the title near its top, the wrapped text in the middle, and one line of button glyphs and
 * labels near its bottom, chosen from the dialog's option flags.
 */
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Meshes;
using Quasar.GameUtils.Template;
using Quasar.GUI;
using Quasar.GUI.Elements;
using Quasar.Input;
using Quasar.Language;
using Quasar.Meshes.Text;

namespace RedInvasionLP.Template
{
    /// <summary>
    /// The game's dialog box: a HUD panel with the title, the text, and the buttons that answer it.
    /// </summary>
    class ExtendedGameDialogNode : DialogNode
    {
        /// <summary>
        /// The box is centred on the origin, so the title sits at y = 150 - 40 = 110 and the
        /// buttons line at y = -150 + 30 = -120.
        /// </summary>
        static readonly Vector2 BoxSize = new Vector2(720, 300);

        public ExtendedGameDialogNode(Dialog dialog)
            : base(dialog)
        {
            addMesh(new HUDRectangle(BoxSize, Vector2.Zero));

            TextMesh title = new TextMesh(ExtendedGameTemplate.HUDBigFont, new TextDrawProperties(new Vector2(0, BoxSize.Y * 0.5f - 40), HorizontalAlignment.Center), 64);
            title.Text = dialog.Title;
            title.Diffuse = GameTemplate.TitleColor;
            addMesh(title);

            // The text area is 720 - 60 = 660 wide and 150 high, leaving 30 on each side.
            TextBoxMesh text = new TextBoxMesh(ExtendedGameTemplate.MenuFont,
                new TextBoxDrawProperties(HorizontalAlignment.Center, new Vector2(BoxSize.X - 60, 150), 1, VerticalAlignment.Center, new Vector2(0, -5)), 512, false);
            text.Text = dialog.Text;
            addMesh(text);

            // The Yes flag switches the labels from OK/CANCEL to YES/NO. A second button appears
            // when either Cancel or No is set, so options without Yes but with No read OK and
            // CANCEL.
            bool yesNo = (dialog.Options & DialogOptions.Yes) != 0;
            bool cancel = (dialog.Options & (DialogOptions.Cancel | DialogOptions.No)) != 0;
            TextMesh buttons = new TextMesh(ExtendedGameTemplate.MenuFont, new TextDrawProperties(new Vector2(0, -BoxSize.Y * 0.5f + 30), HorizontalAlignment.Center), 64);
            // The second button shows the Cancel input's glyph, six spaces after the first; each
            // label goes through Translate.
            buttons.Text = InputManager.GetInputGlyph(InputManager.MenuInputCodes.Accept) + " " + (yesNo ? "YES" : "OK").Translate() +
                (cancel ? "      " + InputManager.GetInputGlyph(InputManager.MenuInputCodes.Cancel) + " " + (yesNo ? "NO" : "CANCEL").Translate() : "");
            addMesh(buttons);
        }
    }
}
