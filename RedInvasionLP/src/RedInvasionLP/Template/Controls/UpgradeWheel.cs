/*
 * Shows up to eight upgrade options on a wheel that is picked by the direction of menu movement
 * input rather than by clicks. Options live in a SortedList keyed by a caller-chosen index. Each
 * frame, Update turns the input direction into one of eight slots, and the slot number selects the
 * option at that position in key order. The chosen key is kept in selectedOption, which
 * SelectedOptionValue resolves to the Option or to null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quasar.GUI.Controls;
using Microsoft.Xna.Framework;
using Quasar.GUI;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Input;
using Quasar.Global;
namespace RedInvasionLP.Template.Controls
{
    /// <summary>
    /// Represents a control that shows the upgrade options to choose from.
    /// </summary>
    class UpgradeWheel : InteractiveControl
    {
        /// <summary>
        /// ControlType of UpgradeWheel.
        /// </summary>
        public const string Type = "UpgradeWheel";

        public const int ITEM_COUNT = 8;

        /// <summary>
        /// Gets the ControlType of this control.
        /// </summary>
        public override string ControlType
        {
            get { return Type; }
        }

        /// <summary>
        /// Checks whether the control is clicked, always returns false because this control cannot be clicked.
        /// </summary>
        /// <param name="type">The ClickType.</param>
        /// <param name="position">The current position of the mouse.</param>
        public override bool CheckClick(Quasar.GUI.Controls.ClickType type, Vector2 position)
        {
            return false;
        }

        public class Option
        {
            public Texture2D Texture;
            public string Title;
            public string Description;
            public int Price;
        }

        /// <summary>
        /// Sorted by key, so slot n maps to the n-th smallest key, not to key n. AddOption throws
        /// on a duplicate key, as SortedList.Add does.
        /// </summary>
        protected SortedList<int, Option> options = new SortedList<int, Option>(1);

        /// <summary>
        /// Keeps its last value when the input drops below the threshold, so a choice survives
        /// releasing the input. -1 means none, and SelectedOptionValue then returns null.
        /// </summary>
        private int selectedOption = -1;

        private int hoverIndex = -1;

        public UpgradeWheel(Quasar.GUI.Layout layout)
            : base(layout)
        { }

        public SortedList<int, Option> Options
        {
            get
            {
                return options;
            }
        }

        public Option SelectedOptionValue
        {
            get
            {
                Option option;
                if (options.TryGetValue(selectedOption, out option))
                {
                    return option;
                }
                else
                {
                    return null;
                }
            }
        }

        public int HoverIndex
        {
            get
            {
                return hoverIndex;
            }
        }

        public int SelectedOption
        {
            get
            {
                return selectedOption;
            }
        }

        public void ClearOptions()
        {
            options.Clear();
        }

        public void AddOption(int index, Option option)
        {
            options.Add(index, option);
        }

        float currentAngle = 0f;

        public float CurrentAngle
        {
            get
            {
                return currentAngle;
            }
        }

        public override void Update()
        {
            // With no options, nothing is updated, and hover and selection stay as they were.
            if (options.Count > 0)
            {
                Vector2 menuMovement = InputManager.MenuMovement();

                // Movement shorter than 0.25 counts as no direction and only clears the hover
                // slot.
                if (menuMovement.Length() >= 0.25f)
                {
                    float menuAngle = GameMath.WrapAngle(GameMath.VectorAngle(ref menuMovement));
                    float perItemAngle = MathHelper.TwoPi / ITEM_COUNT;

                    currentAngle = menuAngle;

                    // Each slot spans 2π/8. The angle is measured from π/2, negated and rounded:
                    // π/2 gives 0, 0 gives 2, and π gives -2, which +16 turns into 14 and % 8
                    // turns into slot 6. Adding 16 keeps the operand non-negative for rounded
                    // values down to -16.
                    hoverIndex = ((int)Math.Round(-((menuAngle - MathHelper.PiOver2) / perItemAngle)) + 16) % ITEM_COUNT;

                    // Slots past the last option select nothing.
                    if (hoverIndex < options.Count)
                    {
                        selectedOption = options.Keys[hoverIndex];
                    }
                    else
                    {
                        selectedOption = -1;
                    }
                }
                else
                {
                    hoverIndex = -1;
                }
            }
        }
    }
}
