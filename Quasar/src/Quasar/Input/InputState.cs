using Microsoft.Xna.Framework;

namespace Quasar.Input
{
    /// <summary>
    /// The state of one input of a group, this frame and the one before.
    /// </summary>
    public abstract class InputState
    {
    }

    /// <summary>
    /// A button: pressed or not.
    /// </summary>
    public class ButtonInputState : InputState
    {
        public bool Pressed;
        public bool PreviousPressed;

        /// <summary>
        /// True on the frame the button goes down.
        /// </summary>
        public bool JustPressed { get { return Pressed && !PreviousPressed; } }

        /// <summary>
        /// True on the frame the button goes up.
        /// </summary>
        public bool JustReleased { get { return !Pressed && PreviousPressed; } }

        public void Update(bool pressed)
        {
            // The previous value must be taken before the new one is stored.
            PreviousPressed = Pressed;
            Pressed = pressed;
        }
    }

    /// <summary>
    /// A trigger: a value from 0 to 1, pressed past the half.
    /// </summary>
    public class AxisInputState : ButtonInputState
    {
        /// <summary>
        /// Raw trigger value from 0 to 1.
        /// </summary>
        public float Value;

        public void Update(float value)
        {
            Value = value;
            // Exactly 0.5 counts as not pressed.
            Update(value > 0.5f);
        }
    }

    /// <summary>
    /// A stick: a direction of length up to 1.
    /// </summary>
    public class Axis2InputState : InputState
    {
        private Vector2 direction;
        private Vector2 previousDirection;

        public Vector2 Direction { get { return direction; } }

        public Vector2 PreviousDirection { get { return previousDirection; } }

        public void Update(Vector2 direction)
        {
            // The previous direction must be taken before the new one is stored.
            previousDirection = this.direction;
            this.direction = direction;
        }
    }
}
