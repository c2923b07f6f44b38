/*
 * Builds the elements that draw layouts. LayoutScene asks it for a layout's element. That
 * LayoutElement, together with GroupNode, then calls back into it for each control, group control
 * and dialog. Derived templates override the virtual factory methods and CreateElement to change
 * the look. The base versions draw everything as text in the standard font. The nested classes are
 * that plain look. They refresh their text from their control in DoUpdate, so labels, selector
 * values and focus show up without rebuilding elements.
 */
using Microsoft.Xna.Framework;
using Quasar.GUI.Controls.GroupControls;
using Quasar.GUI.Elements;
using Quasar.Meshes;
using Quasar.Meshes.Text;

namespace Quasar.GUI
{
    /// <summary>
    /// What the layouts of a game look like: it makes the element of each control, group and dialog.
    /// The plain look is text; a game's template derives from it.
    /// </summary>
    public class Template
    {
        #region Fields

        /// <summary>
        /// Names looked up in BitmapFontManager.Fonts. A derived template can set them to other
        /// fonts.
        /// </summary>
        protected string standardFont = "Standard";
        protected string titleFont = "Standard";

        #endregion

        /// <summary>
        /// Looked up on each access, so a font must be registered before the first element is
        /// built.
        /// </summary>
        public BitmapFont Font { get { return BitmapFontManager.Fonts[standardFont]; } }

        public BitmapFont TitleFont { get { return BitmapFontManager.Fonts[titleFont]; } }

        public virtual Vector2 GetButtonSize(Button button)
        {
            // Every button gets the same size unless a derived template overrides this.
            return new Vector2(400, 48);
        }

        /// <summary>
        /// Makes the element of a layout, with the elements of its controls.
        /// </summary>
        public LayoutElement CreateLayoutElement(Layout layout)
        {
            // The LayoutElement constructor already syncs the controls, so the template's own
            // parts are added after the control elements.
            LayoutElement element = new LayoutElement(layout);
            CreateElement(layout, element);
            return element;
        }

        /// <summary>
        /// Adds the template's own parts (a title, say) to a layout's element.
        /// </summary>
        protected virtual void CreateElement(Layout layout, LayoutElement element)
        {
        }

        /// <summary>
        /// Group is tested first. Controls that match neither type get an empty Element, which
        /// still follows the control's visibility.
        /// </summary>
        public virtual Element CreateControl(Control control)
        {
            if (control is Group)
                return CreateGroup((Group)control);
            if (control is ButtonInstructions)
                return new ButtonInstructionsElement((ButtonInstructions)control, Font);
            return new Element();
        }

        public virtual GroupNode CreateGroup(Group group)
        {
            return new GroupNode(group);
        }

        public virtual GroupControlElement CreateGroupControl(GroupControl control, Group group)
        {
            // Every group control is drawn as a TextControlElement, whatever the group.
            return new TextControlElement(control, Font);
        }

        public virtual DialogNode CreateDialog(Layout layout, Dialog dialog)
        {
            return new TextDialogNode(dialog, Font);
        }

        #region Plain elements

        /// <summary>
        /// Keeps the layout's button instructions in the bottom right corner of the GUI.
        /// </summary>
        private class ButtonInstructionsElement : RenderItem
        {
            private ButtonInstructions instructions;
            private TextMesh text;

            public ButtonInstructionsElement(ButtonInstructions instructions, BitmapFont font)
            {
                this.instructions = instructions;
                // 0.42 of 1280 by 720 is (537.6, -302.4), right aligned, so the text ends near the
                // bottom right corner.
                text = new TextMesh(font, new TextDrawProperties(new Vector2(Global.Engine.GUIWidth * 0.42f, -Global.Engine.GUIHeight * 0.42f), HorizontalAlignment.Right), 64);
                addMesh(text);
            }

            protected override void DoUpdate()
            {
                // Rebuilt every update, with four spaces between the instructions.
                text.Text = string.Join("    ", instructions.Instructions);
                base.DoUpdate();
            }
        }

        private class TextControlElement : GroupControlElement
        {
            private GroupControl control;
            private TextMesh text;

            public TextControlElement(GroupControl control, BitmapFont font)
                : base(control)
            {
                this.control = control;
                // The origin is the row's bottom right corner, so with a 400x48 control this
                // offset of (-200, 24) centres the text on the control. Combined with GroupNode's
                // translation, the text's centre sits on the group's X.
                text = new TextMesh(font, new TextDrawProperties(new Vector2(-control.Size.X * 0.5f, control.Size.Y * 0.5f), HorizontalAlignment.Center), 64);
                addMesh(text);
            }

            protected override void DoUpdate()
            {
                Selector selector = control as Selector;
                Button button = control as Button;
                // A selector shows "Text: current value", a button shows its text, and any other
                // group control shows its id.
                text.Text = selector != null ? selector.Text + ": " + selector.CurrentText : button != null ? button.Text : control.Id;
                // The focused control is tinted yellow-orange, and the others are white.
                text.Diffuse = control.Focused ? new Vector3(1, 0.85f, 0.2f) : Vector3.One;
                base.DoUpdate();
            }
        }

        private class TextDialogNode : DialogNode
        {
            public TextDialogNode(Dialog dialog, BitmapFont font)
                : base(dialog)
            {
                // A dark 700x240 panel behind the dialog.
                addMesh(new Sized2DRectangleMesh(new Vector2(700, 240), new Vector3(0.05f, 0.08f, 0.1f)));
                // The title is centred 80 units above the panel's centre.
                TextMesh title = new TextMesh(font, new TextDrawProperties(new Vector2(0, 80), HorizontalAlignment.Center), 64);
                title.Text = dialog.Title;
                addMesh(title);
                // The body text is top aligned in a 640x150 box, shifted 20 units down from the
                // centre.
                TextBoxMesh text = new TextBoxMesh(font, new TextBoxDrawProperties(HorizontalAlignment.Center, new Vector2(640, 150), 1, VerticalAlignment.Top, new Vector2(0, -20)), 256, false);
                text.Text = dialog.Text;
                addMesh(text);
            }
        }

        #endregion
    }
}
