/*
 * Shows a translated "loading" label placed 40% of the GUI width and height from the origin, with
 * pulsing opacity.
 */
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.Global;
using Quasar.Language;
using Quasar.Meshes.Text;

namespace RedInvasionLP.Items
{
    /// <summary>
    /// The loading screen: a pulsing "loading" in the corner.
    /// </summary>
    class LoadingItem : RenderItem
    {
        TextMesh text;

        public LoadingItem()
        {
            text = new TextMesh(BitmapFontManager.Fonts["HUD_Big"],
                new TextDrawProperties(new Vector2(Engine.GUIWidth * 0.4f, -Engine.GUIHeight * 0.4f), HorizontalAlignment.Right), 32);
            text.Text = "LOADING".Translate();
            addMesh(text);
        }

        protected override void DoUpdate()
        {
            // Alpha swings between 0.2 and 1.0, and sin(4t) completes one cycle about every 1.57
            // s.
            Alpha = 0.6f + 0.4f * (float)System.Math.Sin(Timer.DefaultTimer.TotalTimeSeconds * 4);
            base.DoUpdate();
        }
    }
}
