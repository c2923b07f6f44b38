// Stand-in for the Xbox controller (a device): when no controller is connected, the keyboard makes the first
// controller's state. Arrows: left stick; W/A/S/D: right stick; Enter: A; Escape: B; X: X; Y: Y; Space: Start;
// Tab: Back; Q/E: LB/RB; Z/C: LT/RT. It has no rumble.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Quasar.Input
{
    static class KeyboardGamePad
    {
        public static GamePadState GetState(KeyboardState keyboard)
        {
            Buttons buttons = 0;
            if (keyboard.IsKeyDown(Keys.Enter)) buttons |= Buttons.A;
            if (keyboard.IsKeyDown(Keys.Escape)) buttons |= Buttons.B;
            if (keyboard.IsKeyDown(Keys.X)) buttons |= Buttons.X;
            if (keyboard.IsKeyDown(Keys.Y)) buttons |= Buttons.Y;
            if (keyboard.IsKeyDown(Keys.Space)) buttons |= Buttons.Start;
            if (keyboard.IsKeyDown(Keys.Tab)) buttons |= Buttons.Back;
            if (keyboard.IsKeyDown(Keys.Q)) buttons |= Buttons.LeftShoulder;
            if (keyboard.IsKeyDown(Keys.E)) buttons |= Buttons.RightShoulder;

            Vector2 left = Stick(keyboard, Keys.Left, Keys.Right, Keys.Down, Keys.Up);
            Vector2 right = Stick(keyboard, Keys.A, Keys.D, Keys.S, Keys.W);
            GamePadTriggers triggers = new GamePadTriggers(keyboard.IsKeyDown(Keys.Z) ? 1 : 0, keyboard.IsKeyDown(Keys.C) ? 1 : 0);
            return new GamePadState(new GamePadThumbSticks(left, right), triggers, new GamePadButtons(buttons), new GamePadDPad());
        }

        static Vector2 Stick(KeyboardState keyboard, Keys left, Keys right, Keys down, Keys up)
        {
            Vector2 stick = Vector2.Zero;
            if (keyboard.IsKeyDown(left)) stick.X -= 1;
            if (keyboard.IsKeyDown(right)) stick.X += 1;
            if (keyboard.IsKeyDown(down)) stick.Y -= 1;
            if (keyboard.IsKeyDown(up)) stick.Y += 1;
            return stick;
        }
    }
}
