using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Quasar.Input
{
    /// <summary>
    /// Owns the input groups and updates them once a frame.
    /// </summary>
    public class InputManager
    {
        #region Singleton

        private static InputManager instance = new InputManager();

        public static InputManager Instance { get { return instance; } }

        #endregion

        /// <summary>
        /// While false (the platform's guide covers the game), the input groups read no input.
        /// </summary>
        public static bool Enabled = true;

        private List<InputGroup> inputGroups = new List<InputGroup>();

        public InputGroup CreateXboxGamepadGroup(PlayerIndex playerIndex)
        {
            return new DefaultXboxGamepadGroup(playerIndex);
        }

        public void AddInputGroup(InputGroup inputGroup)
        {
            inputGroups.Add(inputGroup);
        }

        public void Update()
        {
            foreach (InputGroup inputGroup in inputGroups)
            {
                inputGroup.Update();
            }
        }
    }
}
