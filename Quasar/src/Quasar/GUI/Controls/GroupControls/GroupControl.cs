using Microsoft.Xna.Framework;

namespace Quasar.GUI.Controls.GroupControls
{
    /// <summary>
    /// A control of a group, the group's selection moves over.
    /// </summary>
    public abstract class GroupControl : Control
    {
        private Group group;

        /// <summary>
        /// Constructing does not add the control to its group; Group.Add does.
        /// </summary>
        protected GroupControl(Layout layout, Group group, string id)
            : base(layout)
        {
            this.group = group;
            // Fixed at construction; Find matches it as "groupId/id".
            Id = id;
        }

        public Group Group { get { return group; } }

        /// <summary>
        /// Whether the control is its group's selection.
        /// </summary>
        public bool Focused { get { return group.ActiveControl == this; } }

        /// <summary>
        /// The control's size, as the layout's template makes it.
        /// </summary>
        public abstract Vector2 Size { get; }

        /// <summary>
        /// Called when a player presses A (or Start) on the control.
        /// </summary>
        public abstract void Interact(PlayerIndex whoPressed);

        /// <summary>
        /// Called when a player pushes left (-1) or right (1) on the control.
        /// </summary>
        public virtual void Move(int direction, PlayerIndex whoPressed)
        {
        }
    }
}
