using Microsoft.Xna.Framework;

namespace Quasar.GUI.Controls
{
    /// <summary>
    /// The phase of a pointer click passed to CheckClick.
    /// </summary>
    public enum ClickType
    {
        Press,
        Release
    }

    /// <summary>
    /// A control that takes the input of its layout while it is the active one.
    /// </summary>
    public abstract class InteractiveControl : Control
    {
        protected InteractiveControl(Layout layout)
            : base(layout)
        {
        }

        /// <summary>
        /// Whether a pointer click at the position is the control's; the game's controls take no clicks.
        /// </summary>
        public abstract bool CheckClick(ClickType type, Vector2 position);
    }
}
