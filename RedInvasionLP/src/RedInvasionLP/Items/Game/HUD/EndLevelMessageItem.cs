/*
 * Shows a translated victory or defeat banner while the stage is Ending, fading it in.
 */
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.Global;
using Quasar.Language;
using Quasar.Meshes.Text;
using RedInvasionLP.Logic.Stage;

namespace RedInvasionLP.Items.Game.HUD
{
    /// <summary>
    /// The banner of a stage's end: victory or defeat, while the stage ends.
    /// </summary>
    class EndLevelMessageItem : RenderItem
    {
        Stage stage;
        TextMesh text;

        public EndLevelMessageItem(Stage stage)
        {
            this.stage = stage;
            text = new TextMesh(BitmapFontManager.Fonts["HUD_Big"], new TextDrawProperties(2, HorizontalAlignment.Center), 32);
            addMesh(text);
            Visible = false;
        }

        protected override void DoUpdate()
        {
            bool ending = stage.StageState == StageState.Ending;
            // Text and colour are set only on the frame the banner first appears: green for a win,
            // red for a loss.
            if (ending && !Visible)
            {
                text.Text = (stage.WonLevel ? "VICTORY" : "DEFEAT").Translate();
                text.Diffuse = stage.WonLevel ? Vector3.UnitY : Vector3.UnitX;
            }
            Visible = ending;
            // Alpha grows by twice the frame's seconds, so from 0 it reaches 1 after 0.5 s.
            // Resetting it to 0 while hidden lets the next ending fade in again.
            Alpha = ending ? System.Math.Min(1, Alpha + Timer.DefaultTimer.LastIntervalSeconds * 2) : 0;
            base.DoUpdate();
        }
    }
}
