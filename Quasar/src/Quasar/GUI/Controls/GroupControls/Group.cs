/*
 * A list of group controls, one of them selected. Update handles at most one input each frame, in
 * this order: up, down, left, right, A or Start, B or Back. Up and down move the selection through
 * Select, which wraps only if the configuration under the group's id says Loop. Left and right go
 * to the selected control's Move, and A or Start to its Interact. B or Back asks the cancel
 * handlers and cancels the layout when none handles it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Quasar.Input;

namespace Quasar.GUI.Controls.GroupControls
{
    /// <summary>
    /// A column of buttons and selectors: up and down move the selection, A or Start presses the selected control,
    /// left and right change a selector, B cancels.
    /// </summary>
    public class Group : InteractiveControl
    {
        private List<GroupControl> controls = new List<GroupControl>();
        private GroupControl activeControl;

        public Group(Layout layout)
            : base(layout)
        {
        }

        public override string ControlType { get { return "Group"; } }

        public void SetId(string id)
        {
            Id = id;
        }

        public List<GroupControl> Controls { get { return controls; } }

        /// <summary>
        /// The selected control.
        /// </summary>
        public GroupControl ActiveControl { get { return activeControl; } set { activeControl = value; } }

        /// <summary>
        /// The configuration is looked up by Id on every read. A null or unknown id gives a new
        /// default one, whose Loop is false.
        /// </summary>
        public GroupConfiguration Configuration { get { return GroupConfigurationManager.Config.GetConfig(Id); } }

        /// <summary>
        /// Raised when B is pressed; a handler that returns true has handled it, else the layout is cancelled.
        /// </summary>
        public event Func<Group, PlayerIndex, bool> OnCancel;

        public void Add(GroupControl control)
        {
            controls.Add(control);
            // The first control added becomes the selection.
            if (activeControl == null)
                activeControl = control;
        }

        internal bool Remove(GroupControl control)
        {
            if (!controls.Remove(control))
                return false;
            // When the selected control is removed, the selection passes to the first control
            // left, or to null when none is left.
            if (activeControl == control)
                activeControl = controls.Count > 0 ? controls[0] : null;
            return true;
        }

        public override Control Find(string path)
        {
            // A control's path is the group id, a slash and the control id: "main/play" for
            // control "play" in group "main". Otherwise the path is matched against the group's
            // own id.
            foreach (GroupControl control in controls)
                if (path == Id + "/" + control.Id)
                    return control;
            return base.Find(path);
        }

        public override bool CheckClick(ClickType type, Vector2 position)
        {
            // Groups take no pointer clicks.
            return false;
        }

        public override void Update()
        {
            PlayerIndex who;
            // Because this is an else-if chain, holding up and down together only moves up.
            if (InputManager.MenuUpRepeat())
                Select(-1);
            else if (InputManager.MenuDownRepeat())
                Select(1);
            else if (activeControl != null && InputManager.MenuLeftRepeat())
                activeControl.Move(-1, MenuPlayer());
            else if (activeControl != null && InputManager.MenuRightRepeat())
                activeControl.Move(1, MenuPlayer());
            else if (InputManager.MenuPressed(out who, Buttons.A, Buttons.Start))
            {
                if (activeControl != null)
                    activeControl.Interact(who);
            }
            else if (InputManager.MenuPressed(out who, Buttons.B, Buttons.Back))
            {
                bool handled = false;
                // The || stops calling handlers once one returns true. Handlers after it are not
                // asked.
                if (OnCancel != null)
                    foreach (Func<Group, PlayerIndex, bool> handler in OnCancel.GetInvocationList())
                        handled = handled || handler(this, who);
                if (!handled)
                    Layout.Cancel(who);
            }
        }

        private static PlayerIndex MenuPlayer()
        {
            // Left and right carry no pressing player, so the first known player index is passed,
            // or PlayerIndex.One when there is none.
            return InputManager.PlayerIndices.Count > 0 ? InputManager.PlayerIndices[0] : PlayerIndex.One;
        }

        private void Select(int step)
        {
            if (controls.Count == 0)
                return;
            // IndexOf gives -1 when nothing is selected, so a step of 1 lands on index 0. With
            // Loop and 3 controls, down from index 2 gives (3 + 3) % 3 = 0, and up from 0 gives
            // (-1 + 3) % 3 = 2.
            int index = controls.IndexOf(activeControl) + step;
            if (Configuration.Loop)
                index = (index + controls.Count) % controls.Count;
            // Without Loop, a move past either end is ignored and the selection stays.
            if (index >= 0 && index < controls.Count)
                activeControl = controls[index];
        }
    }
}
