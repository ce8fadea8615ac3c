// Device stand-in for the Xbox 360 pad, which these machines do not have. fgInput and
// ExceptionGame sit in namespace velralix, so they find this class before MonoGame's GamePad.
// A connected pad is read through MonoGame. With none, player One's pad is read from the
// keyboard: A, B, X, Y for those buttons, Enter = Start, Escape = Back, the arrows = left stick,
// Page Up / Page Down = right stick left / right, left / right Shift = left / right shoulder,
// Q / E = left / right stick click.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace velralix
{
    public static class GamePad
    {
        static readonly Keys[] _keys = { Keys.A, Keys.B, Keys.X, Keys.Y, Keys.Enter, Keys.Escape, Keys.LeftShift, Keys.RightShift, Keys.Q, Keys.E };
        static readonly Buttons[] _buttons = { Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Start, Buttons.Back, Buttons.LeftShoulder, Buttons.RightShoulder, Buttons.LeftStick, Buttons.RightStick };

        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            return GetState(playerIndex, GamePadDeadZone.IndependentAxes);
        }

        public static GamePadState GetState(PlayerIndex playerIndex, GamePadDeadZone deadZone)
        {
            GamePadState state = Microsoft.Xna.Framework.Input.GamePad.GetState(playerIndex, deadZone);
            if (state.IsConnected || playerIndex != PlayerIndex.One)
                return state;
            return _FromKeyboard(Keyboard.GetState());
        }

        static GamePadState _FromKeyboard(KeyboardState ks)
        {
            Buttons buttons = 0;
            for (int i = 0; i < _keys.Length; ++i)
                if (ks.IsKeyDown(_keys[i]))
                    buttons |= _buttons[i];

            Vector2 left = new Vector2(_Axis(ks, Keys.Left, Keys.Right), _Axis(ks, Keys.Down, Keys.Up));
            Vector2 right = new Vector2(_Axis(ks, Keys.PageUp, Keys.PageDown), 0);
            return new GamePadState(left, right, 0, 0, buttons);
        }

        static float _Axis(KeyboardState ks, Keys negative, Keys positive)
        {
            return (ks.IsKeyDown(positive) ? 1f : 0f) - (ks.IsKeyDown(negative) ? 1f : 0f);
        }

        public static GamePadCapabilities GetCapabilities(PlayerIndex playerIndex)
        {
            return Microsoft.Xna.Framework.Input.GamePad.GetCapabilities(playerIndex);
        }

        public static bool SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
        {
            return Microsoft.Xna.Framework.Input.GamePad.SetVibration(playerIndex, leftMotor, rightMotor);
        }
    }
}
