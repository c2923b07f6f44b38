using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Quasar.GUI.Controls.GroupControls
{
    /// <summary>
    /// A row of a group that shows one of its options; left and right change it.
    /// </summary>
    public class Selector : Button
    {
        /// <summary>
        /// Kept sorted by value, so option order is value order, whatever the order they were added
        /// in.
        /// </summary>
        private SortedList<int, string> options = new SortedList<int, string>();
        private int currentIndex;

        public Selector(Layout layout, Group group, string id, string text, bool loop)
            : base(layout, group, id, text)
        {
            Loop = loop;
        }

        public override string ControlType { get { return "Selector"; } }

        /// <summary>
        /// Whether moving past the last option brings back the first.
        /// </summary>
        public bool Loop { get; set; }

        public SortedList<int, string> Options { get { return options; } }

        /// <summary>
        /// The value of the option shown.
        /// </summary>
        public int CurrentOption
        {
            // -1 when there are no options.
            get { return options.Count > 0 ? options.Keys[currentIndex] : -1; }
            // An unknown value gives -1, and Max turns it into the first option; OnChange is not
            // raised.
            set { currentIndex = Math.Max(0, options.IndexOfKey(value)); }
        }

        public string CurrentText { get { return options.Count > 0 ? options.Values[currentIndex] : ""; } }

        /// <summary>
        /// Raised with the selector, the new value and its text.
        /// </summary>
        public event Action<Selector, int, string> OnChange;

        public void addOption(int value, string text)
        {
            // The same value replaces its text. The selection is kept by position, so adding a
            // smaller value shifts which option is shown.
            options[value] = text;
        }

        public override void Move(int direction, PlayerIndex whoPressed)
        {
            int next = currentIndex + direction;
            // With Loop, 3 options at index 2 and a move of +1 give 0; without Loop the ends stop
            // the move.
            if (Loop && options.Count > 0)
                next = (next + options.Count) % options.Count;
            // No change, such as a single option looping onto itself, raises nothing.
            if (next < 0 || next >= options.Count || next == currentIndex)
                return;
            currentIndex = next;
            if (OnChange != null)
                OnChange(this, CurrentOption, CurrentText);
        }
    }
}
