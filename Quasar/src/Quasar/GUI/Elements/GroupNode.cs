/*
 * Keeps one row per control of a group, stacked in a column below the group's position. Sync runs
 * on construction and again on every update. It first drops rows whose control has left the group.
 * It then makes rows for new controls through the layout's template and moves every row to its
 * place in the group's current order. Each row is a plain Element that holds the template's
 * control element, so placing a row sets only the row's own translation.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Quasar.GUI.Controls.GroupControls;

namespace Quasar.GUI.Elements
{
    /// <summary>
    /// The element of a group: the elements of its controls in a column from the group's position down.
    /// </summary>
    public class GroupNode : RenderItem
    {
        private Group group;
        /// <summary>
        /// Rows by control. Each row is the only child added for that control, so removing the row
        /// removes its control element too.
        /// </summary>
        private Dictionary<GroupControl, Element> rows = new Dictionary<GroupControl, Element>();

        public GroupNode(Group group)
        {
            this.group = group;
            Sync();
        }

        public Group Group { get { return group; } }

        protected override void DoUpdate()
        {
            Sync();
            base.DoUpdate();
        }

        private void Sync()
        {
            // Runs over a copy of the keys, because rows.Remove inside a loop over the dictionary
            // itself would throw.
            foreach (GroupControl control in new List<GroupControl>(rows.Keys))
            {
                if (!group.Controls.Contains(control))
                {
                    removeChild(rows[control]);
                    rows.Remove(control);
                }
            }

            GroupConfiguration configuration = group.Configuration;
            // The running top edge starts at the group's Y and moves down by each control's height
            // plus the margin.
            float y = configuration.Position.Y;
            foreach (GroupControl control in group.Controls)
            {
                Element row;
                if (!rows.TryGetValue(control, out row))
                {
                    row = new Element();
                    row.addChild(group.Layout.Template.CreateGroupControl(control, group));
                    rows.Add(control, row);
                    addChild(row);
                }
                Vector2 size = control.Size;
                // With Position (100, 300), Margin 10 and two 400x48 controls, the first row goes
                // to (300, 252), y drops to 242, and the second row goes to (300, 194).
                row.Transform.Translation = new Vector3(configuration.Position.X + size.X * 0.5f, y - size.Y, 0);
                y -= size.Y + configuration.Margin;
            }
        }
    }
}
