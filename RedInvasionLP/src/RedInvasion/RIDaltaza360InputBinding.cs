using Quasar.Input;

namespace RedInvasion
{
    /// <summary>
    /// The inputs of the Xbox 360 controller that the game reads by id from the player's input group.
    /// </summary>
    static class RIDaltaza360InputBinding
    {
        /// <summary>
        /// Each value equals the gamepad group's input, so casting between the two keeps the id.
        /// </summary>
        public enum InputValues
        {
            MOVE = DefaultXboxGamepadGroup.Inputs.LeftStick,
            L2 = DefaultXboxGamepadGroup.Inputs.LeftTrigger
        }
    }
}
