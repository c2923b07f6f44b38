using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Quasar.Global;

namespace Quasar.Input
{
    /// <summary>
    /// The controller of one player: its state and its rumble.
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
        private long vibrationEndTime = -1;

        #endregion

        public GamePadState State { get { return state; } }

        private Gamepad(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }

        /// <summary>
        /// Reads the controller, and stops a rumble that has run its time.
        /// </summary>
        public void Update()
        {
            state = GamePad.GetState(playerIndex, GamePadDeadZone.None);
            if (vibrationEndTime >= 0 && Timer.DefaultTimer.TotalTime >= vibrationEndTime)
            {
                vibrationEndTime = -1;
                GamePad.SetVibration(playerIndex, 0, 0);
            }
        }

        /// <summary>
        /// Rumbles a connected controller for the given milliseconds.
        /// </summary>
        public void vibrateFor(float leftMotor, float rightMotor, int milliseconds)
        {
            if (!VibrationEnabled || !state.IsConnected)
                return;
            GamePad.SetVibration(playerIndex, leftMotor, rightMotor);
            vibrationEndTime = Timer.DefaultTimer.TotalTime + milliseconds;
        }
    }
}
