/*
 * A group control with a text. Its size comes from the layout's template. Interact raises
 * OnInteraction with the button and the player who pressed it.
 */
using System;
using Microsoft.Xna.Framework;

namespace Quasar.GUI.Controls.GroupControls
{
    /// <summary>
    /// A button of a group, pressed with A or Start.
    /// </summary>
    public class Button : GroupControl
    {
        public Button(Layout layout, Group group, string id, string text)
            : base(layout, group, id)
        {
            Text = text;
        }

        public override string ControlType { get { return "Button"; } }

        public string Text { get; set; }

        public override Vector2 Size { get { return Layout.Template.GetButtonSize(this); } }

        public event Action<Button, PlayerIndex> OnInteraction;

        public override void Interact(PlayerIndex whoPressed)
        {
            // With no handler attached, a press does nothing.
            if (OnInteraction != null)
                OnInteraction(this, whoPressed);
        }
    }
}
