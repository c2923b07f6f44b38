/*
 * Shows a title and a body of translated text for a key, and leads back to a given section. The
 * constructor builds the layout and reads KEY_TEXT. initScenes puts the text in a box scene after
 * the layout's scene. On each loop, the cancel or interact input sets the next section id to
 * returnSection before the layout updates. Each subclass only fixes the key.
 */
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Game;
using Quasar.GUI;
using Quasar.Input;
using Quasar.Language;
using Quasar.Meshes.Text;
using Quasar.Scenes;

namespace Quasar.GameUtils.Sections
{
    /// <summary>
    /// A screen of text under a title, read in the language's texts; B (or A) goes back to the section it came from.
    /// </summary>
    public class TextSection : GUISection
    {
        private int returnSection;
        private string text;

        /// <summary>
        /// The layout is named by the key and titled with the translation of the key plus _TITLE,
        /// so CREDITS gives CREDITS_TITLE. The section id passed on is -1.
        /// </summary>
        public TextSection(int returnSection, string template, string key)
            : base(-1, new Layout(key, (key + "_TITLE").Translate(), template))
        {
            this.returnSection = returnSection;
            // Translated once here, so its length can size the text mesh in initScenes.
            text = (key + "_TEXT").Translate();
            ButtonInstructions instructions = new ButtonInstructions(Layout);
            instructions.AddInstructions(InputManager.MenuInputCodes.Cancel, "BACK".Translate());
            Layout.AddControl(instructions);
        }

        protected override void initScenes()
        {
            base.initScenes();
            // The mesh is sized by the text's length, so the whole text read in the constructor
            // fits.
            TextBoxMesh textMesh = new TextBoxMesh(Layout.Template.Font,
                new TextBoxDrawProperties(HorizontalAlignment.Left, new Vector2(900, 480), 1, VerticalAlignment.Top, new Vector2(-110, -20)), text.Length, false);
            textMesh.Text = text;
            Scene2D scene = new Scene2D();
            scene.Add(new RenderItem(textMesh));
            AddScene(scene, true);
        }

        public override void MainLoop()
        {
            if (InputManager.MenuCancel() || InputManager.MenuInteract())
                BaseGame.Instance.NextGameSectionId = returnSection;
            base.MainLoop();
        }
    }

    public class HowToPlaySection : TextSection
    {
        public HowToPlaySection(int returnSection, string template)
            : base(returnSection, template, "HOW_TO_PLAY")
        {
        }
    }

    public class CreditsSection : TextSection
    {
        public CreditsSection(int returnSection, string template)
            : base(returnSection, template, "CREDITS")
        {
        }
    }

    public class AwardsListSection : TextSection
    {
        public AwardsListSection(PlayerIndex player, int returnSection, string template)
            : base(returnSection, template, "AWARDS")
        {
        }
    }

    public class StatsSection : TextSection
    {
        public StatsSection(PlayerIndex player, int returnSection, string template)
            : base(returnSection, template, "STATS")
        {
        }
    }
}
