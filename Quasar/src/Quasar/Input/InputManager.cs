using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Quasar.Global;

namespace Quasar.Input
{
    /// <summary>
    /// Reads the controllers once a frame, updates the input groups, and answers the menus: which controllers may
    /// drive them and what they pressed.
    /// </summary>
    public class InputManager
    {
        #region Definitions

        /// <summary>
        /// The menu actions, under the names the screens give them.
        /// </summary>
        public enum MenuInputCodes
        {
            /// <summary>
            /// The aliases below share these values, so a switch on the codes sees only these four.
            /// </summary>
            Accept,
            Cancel,
            Secondary,
            Start,
            Interact = Accept,
            MenuOk = Accept,
            confirm = Accept,
            Back = Cancel,
            MenuCancel = Cancel,
            cancel = Cancel,
            resume = Secondary
        }

        /// <summary>
        /// In milliseconds. Holding a direction from time 0 repeats at 400, 550, 700 and so on.
        /// </summary>
        private const long RepeatDelay = 400;
        private const long RepeatInterval = 150;

        #endregion

        #region Singleton

        private static InputManager instance = new InputManager();

        public static InputManager Instance { get { return instance; } }

        #endregion

        #region Fields

        /// <summary>
        /// While false (the platform's guide covers the game), the input groups read no input.
        /// </summary>
        public static bool Enabled = true;

        private static List<PlayerIndex> playerIndices = new List<PlayerIndex>();
        private static PlayerIndex? forcedPlayerIndex;

        private List<InputGroup> inputGroups = new List<InputGroup>();

        #endregion

        #region Input groups

        public InputGroup CreateXboxGamepadGroup(PlayerIndex playerIndex)
        {
            return new DefaultXboxGamepadGroup(playerIndex);
        }

        public void AddInputGroup(InputGroup inputGroup)
        {
            inputGroups.Add(inputGroup);
        }

        #endregion

        /// <summary>
        /// Reads the controllers, with the keyboard standing in for the first one when it is not connected,
        /// and updates the input groups.
        /// </summary>
        public static void Update(KeyboardState keyboard)
        {
            // The gamepads are read before the groups, so the groups see this frame's controller
            // state.
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                Gamepad.Instance(i).Update(i == PlayerIndex.One ? keyboard : new KeyboardState());
            // Iterates a copy, so a group added during an update does not break the loop.
            foreach (InputGroup inputGroup in instance.inputGroups.ToArray())
                inputGroup.Update();
        }

        #region Players of the menus

        /// <summary>
        /// The controllers that drive the menus; all of them when empty.
        /// </summary>
        public static List<PlayerIndex> PlayerIndices { get { return playerIndices; } }

        public static void ClearIndices()
        {
            playerIndices.Clear();
        }

        public static void SetIndex(PlayerIndex playerIndex)
        {
            // Replaces the list with this one controller.
            playerIndices.Clear();
            playerIndices.Add(playerIndex);
        }

        /// <summary>
        /// Lets only this controller drive the menus (a paused game's), whatever the indices.
        /// </summary>
        public static void SetForcedPlayerIndex(PlayerIndex playerIndex)
        {
            forcedPlayerIndex = playerIndex;
        }

        public static void ClearForcedPlayerIndex()
        {
            forcedPlayerIndex = null;
        }

        private static bool Drives(PlayerIndex playerIndex)
        {
            // With input disabled, no controller drives the menus.
            if (!Enabled)
                return false;
            // A forced index wins over the list.
            if (forcedPlayerIndex.HasValue)
                return forcedPlayerIndex.Value == playerIndex;
            return playerIndices.Count == 0 || playerIndices.Contains(playerIndex);
        }

        #endregion

        #region Menu input

        /// <summary>
        /// Whether a controller that drives the menus has just pressed one of the buttons; tells which one did.
        /// </summary>
        public static bool MenuPressed(out PlayerIndex who, params Buttons[] buttons)
        {
            // Controllers are checked in index order; the first that pressed one of the buttons
            // wins.
            for (who = PlayerIndex.One; who <= PlayerIndex.Four; who++)
            {
                if (!Drives(who))
                    continue;
                foreach (Buttons button in buttons)
                    if (Gamepad.Instance(who).JustPressed(button))
                        return true;
            }
            // who is One also when nothing was pressed, so callers must check the result.
            who = PlayerIndex.One;
            return false;
        }

        public static bool MenuInteract()
        {
            PlayerIndex who;
            return MenuPressed(out who, Buttons.A, Buttons.Start);
        }

        public static bool MenuCancel()
        {
            PlayerIndex who;
            return MenuPressed(out who, Buttons.B, Buttons.Back);
        }

        public static bool MenuSecondary()
        {
            PlayerIndex who;
            return MenuPressed(out who, Buttons.X);
        }

        /// <summary>
        /// Ignores the drive list and the forced index; only the Enabled switch applies.
        /// </summary>
        public static bool MenuStart(PlayerIndex playerIndex)
        {
            return Enabled && Gamepad.Instance(playerIndex).JustPressed(Buttons.Start);
        }

        /// <summary>
        /// The left stick (or pad) of the controllers that drive the menus.
        /// </summary>
        public static Vector2 MenuMovement()
        {
            Vector2 movement = Vector2.Zero;
            // The sticks of all driving controllers add up, so the sum can be longer than 1.
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                if (Drives(i))
                    movement += Gamepad.Instance(i).StickDirection;
            return movement;
        }

        public static bool MenuLeftRepeat() { return Repeat(new Vector2(-1, 0)); }

        public static bool MenuRightRepeat() { return Repeat(new Vector2(1, 0)); }

        public static bool MenuUpRepeat() { return Repeat(new Vector2(0, 1)); }

        public static bool MenuDownRepeat() { return Repeat(new Vector2(0, -1)); }

        /// <summary>
        /// True when the direction is first pushed, then again every interval while it is held.
        /// </summary>
        private static bool Repeat(Vector2 direction)
        {
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
            {
                if (!Drives(i))
                    continue;
                Gamepad pad = Gamepad.Instance(i);
                if (pad.MenuDirection != direction)
                    continue;
                // The frame the direction first shows, it fires at once.
                if (pad.MenuDirectionChanged)
                    return true;
                if (Timer.DefaultTimer.TimeSince(pad.MenuDirectionTime) >= RepeatDelay &&
                    Timer.DefaultTimer.TimeSince(pad.MenuDirectionRepeat) >= RepeatInterval)
                {
                    // Each firing advances the pad's repeat time, so a second call for the same
                    // direction in the same frame gives false.
                    pad.MenuDirectionRepeat = Timer.DefaultTimer.TotalTime;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The glyph of the font that shows the button of a menu action.
        /// </summary>
        public static string GetInputGlyph(MenuInputCodes code)
        {
            // Start and any other code fall to the last glyph.
            switch (code)
            {
                case MenuInputCodes.Accept: return "\u03E8";
                case MenuInputCodes.Cancel: return "\u03E9";
                case MenuInputCodes.Secondary: return "\u03EA";
                default: return "\u03ED";
            }
        }

        #endregion
    }
}
