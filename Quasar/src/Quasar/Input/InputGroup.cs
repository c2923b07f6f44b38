using System.Collections.Generic;

namespace Quasar.Input
{
    /// <summary>
    /// A set of input states that the InputManager updates each frame.
    /// </summary>
    public abstract class InputGroup
    {
        /// <summary>
        /// GetInputState indexes this list, so subclasses must add their states in id order.
        /// </summary>
        protected List<InputState> inputStates = new List<InputState>();

        public T GetInputState<T>(int id) where T : InputState
        {
            // A wrong type throws InvalidCastException, an id out of range
            // ArgumentOutOfRangeException.
            return (T)inputStates[id];
        }

        /// <summary>
        /// Reads the device into the states.
        /// </summary>
        public abstract void Update();
    }
}
