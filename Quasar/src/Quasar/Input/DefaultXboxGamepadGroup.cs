/*
 * Maps one controller onto twelve input states kept in InputGroup's list and indexed by the Inputs
 * values. Each frame, Update() reads the shared Gamepad for this player index, or a blank state
 * while InputManager disables input. Update(GamePadState) then pushes buttons, dead-zoned sticks
 * and triggers into those states. The game input methods read edges and directions from the
 * states, so they reflect the last Update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Quasar.Input
{
    /// <summary>
    /// The input of one Xbox controller. Its states, by id:
    /// A, B, X, Y, LB, RB, Start, Back (buttons), left stick, right stick (Axis2InputState),
    /// left trigger, right trigger (AxisInputState).
    /// </summary>
    public class DefaultXboxGamepadGroup : InputGroup
    {
        /// <summary>
        /// The ids of the group's input states.
        /// </summary>
        public enum Inputs
        {
            /// <summary>
            /// These values are the list indices, so the constructor must add the states in this
            /// same order.
            /// </summary>
            A, B, X, Y, LB, RB, Start, Back,
            LeftStick, RightStick, LeftTrigger, RightTrigger
        }

        private PlayerIndex playerIndex;
        private Gamepad.DeadZoneSetting deadZone = new Gamepad.DeadZoneSetting(Gamepad.DeadZoneTypes.RADIAL, 0.24f, 0.26f);

        public PlayerIndex PlayerIndex { get { return playerIndex; } }

        public DefaultXboxGamepadGroup(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
            // Adds the eight buttons at indices 0 to 7, then the sticks at 8 and 9 and the
            // triggers at 10 and 11, matching the enum.
            for (Inputs i = Inputs.A; i <= Inputs.Back; i++)
                inputStates.Add(new ButtonInputState());
            inputStates.Add(new Axis2InputState());
            inputStates.Add(new Axis2InputState());
            inputStates.Add(new AxisInputState());
            inputStates.Add(new AxisInputState());
        }

        public void SetDeadZone(Gamepad.DeadZoneSetting deadZone)
        {
            this.deadZone = deadZone;
        }

        public override void Update()
        {
            // A default GamePadState has every button released and its sticks and triggers at
            // zero, so while input is disabled any held button reports JustReleased once.
            Update(InputManager.Enabled ? Gamepad.Instance(playerIndex).State : new GamePadState());
        }

        /// <summary>
        /// Takes the given controller state as this frame's.
        /// </summary>
        public void Update(GamePadState state)
        {
            Button(Inputs.A).Update(state.Buttons.A == ButtonState.Pressed);
            Button(Inputs.B).Update(state.Buttons.B == ButtonState.Pressed);
            Button(Inputs.X).Update(state.Buttons.X == ButtonState.Pressed);
            Button(Inputs.Y).Update(state.Buttons.Y == ButtonState.Pressed);
            Button(Inputs.LB).Update(state.Buttons.LeftShoulder == ButtonState.Pressed);
            Button(Inputs.RB).Update(state.Buttons.RightShoulder == ButtonState.Pressed);
            Button(Inputs.Start).Update(state.Buttons.Start == ButtonState.Pressed);
            Button(Inputs.Back).Update(state.Buttons.Back == ButtonState.Pressed);
            // With the default radial dead zone of 0.24, a stick pushed to length 0.62 becomes
            // (0.62-0.24)/(1-0.24) = 0.5 in the same direction; at 0.24 or less it becomes zero.
            State<Axis2InputState>(Inputs.LeftStick).Update(deadZone.Apply(state.ThumbSticks.Left, deadZone.LeftStick));
            State<Axis2InputState>(Inputs.RightStick).Update(deadZone.Apply(state.ThumbSticks.Right, deadZone.RightStick));
            // The trigger value also drives the button part of AxisInputState, which counts as
            // pressed above 0.5.
            State<AxisInputState>(Inputs.LeftTrigger).Update(state.Triggers.Left);
            State<AxisInputState>(Inputs.RightTrigger).Update(state.Triggers.Right);
        }

        private ButtonInputState Button(Inputs id)
        {
            return GetInputState<ButtonInputState>((int)id);
        }

        private T State<T>(Inputs id) where T : InputState
        {
            return GetInputState<T>((int)id);
        }

        #region Game input

        public Vector2 Movement() { return State<Axis2InputState>(Inputs.LeftStick).Direction; }

        public Vector2 Aim() { return State<Axis2InputState>(Inputs.RightStick).Direction; }

        /// <summary>
        /// The id indexes the list directly; only 10 and 11 hold AxisInputState, and other ids fail
        /// the cast or fall outside the list.
        /// </summary>
        public float GetTriggerValue(int id) { return GetInputState<AxisInputState>(id).Value; }

        public bool ButtonA() { return Button(Inputs.A).JustPressed; }

        public bool ButtonB() { return Button(Inputs.B).JustPressed; }

        public bool ButtonX() { return Button(Inputs.X).JustPressed; }

        public bool ButtonY() { return Button(Inputs.Y).JustPressed; }

        /// <summary>
        /// Reads the trigger through its ButtonInputState base, so this is true on the frame its
        /// value first passes 0.5.
        /// </summary>
        public bool RightTrigger() { return Button(Inputs.RightTrigger).JustPressed; }

        public bool RightTriggerReleased() { return Button(Inputs.RightTrigger).JustReleased; }

        #endregion
    }
}
