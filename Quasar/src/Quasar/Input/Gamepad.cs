using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Quasar.Global;

namespace Quasar.Input
{
    /// <summary>
    /// The controller of one player: its state this frame and the last, the direction it points the menus to,
    /// and its rumble. When no controller is connected at the first index, the keyboard stands in for it.
    /// </summary>
    public class Gamepad
    {
        #region Definitions

        public enum DeadZoneTypes
        {
            NONE,
            RADIAL
        }

        /// <summary>
        /// The dead zones of the left and the right stick.
        /// </summary>
        public struct DeadZoneSetting
        {
            public DeadZoneTypes Type;
            public float LeftStick;
            public float RightStick;

            public DeadZoneSetting(DeadZoneTypes type, float leftStick, float rightStick)
            {
                Type = type;
                LeftStick = leftStick;
                RightStick = rightStick;
            }

            /// <summary>
            /// Keeps the direction and rescales the length so the dead-zone edge maps to 0 and a
            /// full push to 1. With dead zone 0.24, a length of 0.62 gives (0.62 - 0.24) / 0.76 =
            /// 0.5.
            /// </summary>
            public Vector2 Apply(Vector2 stick, float deadZone)
            {
                float length = stick.Length();
                if (Type == DeadZoneTypes.NONE)
                    return stick;
                if (length <= deadZone)
                    return Vector2.Zero;
                return stick / length * MathHelper.Min(1, (length - deadZone) / (1 - deadZone));
            }
        }

        #endregion

        #region Static

        private static Gamepad[] gamepads = new Gamepad[] {
            new Gamepad(PlayerIndex.One), new Gamepad(PlayerIndex.Two),
            new Gamepad(PlayerIndex.Three), new Gamepad(PlayerIndex.Four) };

        public static bool VibrationEnabled = true;

        public static Gamepad Instance(PlayerIndex playerIndex)
        {
            return gamepads[(int)playerIndex];
        }

        #endregion

        #region Fields

        private PlayerIndex playerIndex;
        private GamePadState state;
        private GamePadState previousState;
        private bool keyboard;
        private Vector2 stickDirection;
        private Vector2 menuDirection;
        private bool menuDirectionChanged;
        /// <summary>
        /// -1 means no rumble is timed.
        /// </summary>
        private long vibrationEndTime = -1;

        #endregion

        #region Properties

        public GamePadState State { get { return state; } }

        /// <summary>
        /// Whether a controller (or the keyboard standing in for it) is there.
        /// </summary>
        public bool Connected { get { return state.IsConnected || keyboard; } }

        /// <summary>
        /// The direction the left stick or pad points to, as far as it is pushed.
        /// </summary>
        public Vector2 StickDirection { get { return stickDirection; } }

        /// <summary>
        /// The direction the stick or pad points the menus to: one of the four, or none.
        /// </summary>
        public Vector2 MenuDirection { get { return menuDirection; } }

        public bool MenuDirectionChanged { get { return menuDirectionChanged; } }

        /// <summary>
        /// Default timer milliseconds when MenuDirection last changed, including a change back to
        /// none.
        /// </summary>
        public long MenuDirectionTime { get; private set; }

        /// <summary>
        /// Default timer milliseconds of the last menu repeat; InputManager advances it.
        /// </summary>
        public long MenuDirectionRepeat { get; set; }

        #endregion

        private Gamepad(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }

        /// <summary>
        /// Reads the controller, or the keyboard when the controller is not connected and the keyboard is given;
        /// stops a rumble that has run its time.
        /// </summary>
        public void Update(KeyboardState keyboardState)
        {
            // The previous state must be saved before reading the new one, or JustPressed never
            // fires.
            previousState = state;
            GamePadState padState = GamePad.GetState(playerIndex, GamePadDeadZone.IndependentAxes);
            // Only the first player falls back to the keyboard.
            keyboard = !padState.IsConnected && playerIndex == PlayerIndex.One;
            state = keyboard ? KeyboardGamePad.GetState(keyboardState) : padState;

            stickDirection = Direction(state);
            // Below half a push there is no direction; otherwise the larger axis wins, and a tie
            // goes to Y. (0.6, 0.3) gives (1, 0).
            Vector2 direction = stickDirection.Length() < 0.5f ? Vector2.Zero : Math.Abs(stickDirection.X) > Math.Abs(stickDirection.Y) ?
                new Vector2(Math.Sign(stickDirection.X), 0) : new Vector2(0, Math.Sign(stickDirection.Y));
            menuDirectionChanged = direction != menuDirection;
            if (menuDirectionChanged)
            {
                menuDirection = direction;
                MenuDirectionTime = MenuDirectionRepeat = Timer.DefaultTimer.TotalTime;
            }

            // Rumble ends against the default timer, which the engine clocks with the real frame
            // time.
            if (vibrationEndTime >= 0 && Timer.DefaultTimer.TotalTime >= vibrationEndTime)
            {
                vibrationEndTime = -1;
                GamePad.SetVibration(playerIndex, 0, 0);
            }
        }

        /// <summary>
        /// Each pressed pad direction overrides that axis of the stick; with Left and Right both
        /// held, Right wins.
        /// </summary>
        private static Vector2 Direction(GamePadState state)
        {
            Vector2 stick = state.ThumbSticks.Left;
            if (state.DPad.Left == ButtonState.Pressed) stick.X = -1;
            if (state.DPad.Right == ButtonState.Pressed) stick.X = 1;
            if (state.DPad.Up == ButtonState.Pressed) stick.Y = 1;
            if (state.DPad.Down == ButtonState.Pressed) stick.Y = -1;
            return stick;
        }

        public bool JustPressed(Buttons button)
        {
            return state.IsButtonDown(button) && !previousState.IsButtonDown(button);
        }

        /// <summary>
        /// Rumbles a connected controller for the given milliseconds.
        /// </summary>
        public void vibrateFor(float leftMotor, float rightMotor, int milliseconds)
        {
            if (!VibrationEnabled || !state.IsConnected || keyboard)
                return;
            GamePad.SetVibration(playerIndex, leftMotor, rightMotor);
            vibrationEndTime = Timer.DefaultTimer.TotalTime + milliseconds;
        }
    }
}
