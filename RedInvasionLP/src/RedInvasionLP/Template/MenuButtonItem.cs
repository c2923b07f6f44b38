/*
 * Wraps a GUI button as a scene element with a bordered background sized to the button and a text
 * item showing the button's text. The constructor subscribes to the button's interaction and
 * removal events, and Dispose unsubscribes them. Each update swaps the background texture by focus
 * state; while unfocused it also resets the element's own translation to zero. Pressing plays the
 * template's interaction sound, and subclasses may override that handler.
 */
using Microsoft.Xna.Framework;
using Quasar.GUI;
using Quasar.GUI.Controls.GroupControls;
using Quasar.GUI.Elements;
using Quasar.Textures;
using Quasar;
using Quasar.Meshes;
using Quasar.Meshes.Text;
using Quasar.Global;
using Quasar.GameUtils.Template;

namespace RedInvasionLP.Template
{
    public class MenuButtonItem : GroupControlElement
    {
        Button button;
        protected TextMesh text;
        protected RenderItem textItem;
        BorderedRectangle bgMesh;

        public MenuButtonItem(Button button)
            : base(button)
        {
            textItem = new RenderItem();
            // Places the text near the left side, at 95% of the button width to the left and half
            // its height up.
            textItem.Transform.Translation = new Vector3(-button.Size.X * 0.95f, button.Size.Y * 0.5f, 0);                       
            addChild(textItem);

            //Creating bg mesh
            float[] shadowsSizes = new float[] {30, 30, 30, 30};
            bgMesh = new BorderedRectangle(TextureManager.Textures["GUI/ButtonBG"],
                               new Vector2(button.Size.X, button.Size.Y), shadowsSizes);            
            // Shifts the background by half the button width plus a half-unit nudge on each axis.
            bgMesh.Offset = new Vector2(-button.Size.X * 0.5f + 0.5f, button.Size.Y * 0.5f + 0.5f);
            addMesh(bgMesh);

            text = new TextMesh(ExtendedGameTemplate.MenuFont, new TextDrawProperties(2, Vector2.Zero, HorizontalAlignment.Left), 30, true);
            text.Offset = new Vector2(0.5f, 6);
            text.Text = button.Text;
            text.Scale = 1;
            textItem.addMesh(text);

            this.button = button;
            // Both handlers stay attached until Dispose removes them; the null check there lets
            // Dispose run again without error.
            button.OnInteraction += OnInteraction;
            button.OnRemoved += OnRemoved;
        }

        /// <summary>
        /// When the button is removed, this element detaches itself from its parent, if it has one.
        /// </summary>
        void OnRemoved(Control c)
        {
            if (Parent != null)
                Parent.removeChild(this);
        }

        protected virtual void OnInteraction(Button buttonPressed, PlayerIndex whoPressed)
        {
            GameTemplate.InteractionAudio.Start();
        }

        protected override void DoUpdate()
        {
            if (button.Focused)
            {
                bgMesh.Texture = TextureManager.Textures["GUI/ButtonBGSelected"];
            }
            else
            {
                bgMesh.Texture = TextureManager.Textures["GUI/ButtonBG"];
                // Only the unfocused branch resets translation, so any movement applied while
                // focused snaps back once focus leaves.
                Transform.Translation = Vector3.Zero;
            }

            base.DoUpdate();
        }

        public Element Element
        {
            get { return this; }
        }

        public override void Dispose()
        {
            if (button != null)
            {
                button.OnInteraction -= OnInteraction;
                button.OnRemoved -= OnRemoved;
            }
            button = null;
            base.Dispose();
        }
    }
}
