using Quasar.GUI.Controls.GroupControls;

namespace Quasar.GUI.Elements
{
    /// <summary>
    /// The element of a control of a group. Its origin is the control's bottom right corner; the group centres
    /// the control on its column.
    /// </summary>
    public class GroupControlElement : RenderItem
    {
        private GroupControl control;

        /// <summary>
        /// Keeps the control so an element made by a template can read what it draws.
        /// </summary>
        public GroupControlElement(GroupControl control)
        {
            this.control = control;
        }

        public GroupControl Control { get { return control; } }
    }
}
