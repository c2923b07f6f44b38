using System.Collections.Generic;
using Quasar.Input;

namespace Quasar.GUI
{
    /// <summary>
    /// Tells the players which buttons do what on the layout.
    /// </summary>
    public class ButtonInstructions : Control
    {
        private List<string> instructions = new List<string>();

        public ButtonInstructions(Layout layout)
            : base(layout)
        {
        }

        public override string ControlType { get { return "ButtonInstructions"; } }

        /// <summary>
        /// Each instruction: the glyphs of its buttons and what they do.
        /// </summary>
        public List<string> Instructions { get { return instructions; } }

        public void AddInstructions(InputManager.MenuInputCodes code, string text)
        {
            // Glyph, one space, then the text.
            instructions.Add(InputManager.GetInputGlyph(code) + " " + text);
        }

        public void AddInstructions(InputManager.MenuInputCodes code, InputManager.MenuInputCodes otherCode, string text)
        {
            // The two glyphs are joined with no space between them.
            instructions.Add(InputManager.GetInputGlyph(code) + InputManager.GetInputGlyph(otherCode) + " " + text);
        }
    }
}
