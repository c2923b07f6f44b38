using System;
using Microsoft.Xna.Framework;

namespace Quasar.GUI
{
    /// <summary>
    /// A part of a layout: a group of buttons, a selector, the instructions of the buttons, a game's own control.
    /// </summary>
    public abstract class Control
    {
        private Layout layout;
        private bool visible = true;

        protected Control(Layout layout)
        {
            this.layout = layout;
        }

        public Layout Layout { get { return layout; } }

        /// <summary>
        /// The name of the control in its layout or group.
        /// </summary>
        public string Id { get; protected set; }

        /// <summary>
        /// The name by which the template builds the control's element.
        /// </summary>
        public abstract string ControlType { get; }

        public bool Visible { get { return visible; } set { visible = value; } }

        /// <summary>
        /// Raised when the control is taken out of its layout.
        /// </summary>
        public event Action<Control> OnRemoved;

        /// <summary>
        /// Reads the input, when the control is the active one.
        /// </summary>
        public virtual void Update()
        {
        }

        /// <summary>
        /// Whether the control is the one found at the path (its id, or its group's id and its id).
        /// </summary>
        public virtual Control Find(string path)
        {
            // The base matches its own id only; a group also matches "groupId/controlId" for its
            // controls.
            return path == Id ? this : null;
        }

        internal void Removed()
        {
            // Does nothing when no handler is attached.
            if (OnRemoved != null)
                OnRemoved(this);
        }
    }
}
