/*
 * Polls keyboard, mouse and four gamepads once per frame and answers queries about them through a
 * static handle set by the constructor. Update copies each current snapshot into a previous one
 * before reading new state; Pressed and Released queries compare the two, so they are true only in
 * the one frame where a change happened, while Down queries read the current snapshot alone.
 * Gamepads are read with per-player dead zones, and each player's Vibration timer advances in the
 * same loop. Queries made before the first Update see default states.
 */
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Xml.Serialization;

namespace velralix
{
public class fgInput : fgLib
{
	public static fgInput Get
	{
		get
		{
			return _p_this;
		}
	}
    #region variables
    private const int NB_PLAYERS = 4;
	private GamePadState[] _previous_game_pad_states = new GamePadState[NB_PLAYERS];
	private GamePadState[] _game_pad_states = new GamePadState[NB_PLAYERS];
	private Vibration[] _vibration = new Vibration[NB_PLAYERS];

    private static fgInput _p_this;

    public GamePadDeadZone[] GamePadDeadZones = new GamePadDeadZone[NB_PLAYERS];

    private int _last_scroll_wheel;
    private int _cur_scroll_wheel;

    private KeyboardState _previous_keyboard_state;
    private KeyboardState _keyboard_state;
    private MouseState _previous_mouse_state;
    private MouseState _mouse_state;
    #endregion
    #region properties
    public GamePadState PadState
    {
        get
        {
            // Indexes by the game's default player, whose PlayerIndex value is 0 to 3.
            return _game_pad_states[(int)fgGame.Get.DefaultPlayer];
        }
    }
    #endregion

    public GamePadState GetPadState(PlayerIndex pi)
	{
		return _game_pad_states[(int)pi];
	}

	public GamePadState GetPreviousPadState(PlayerIndex pi)
	{
		return _previous_game_pad_states[(int)pi];
	}

	public Vibration GetVibration(PlayerIndex pi)
	{
		return _vibration[(int)pi];
	}

	public Vector2 GetMousePos()
	{
        Matrix m;
        // Maps the window mouse position into the virtual resolution by subtracting the viewport
        // offset and dividing by the matrix scale; e.g. viewport X 160, scale 0.75 and mouse X 640
        // give (640 - 160) / 0.75 = 640.
        m = Resolution.GetTransformationMatrix();

        Vector2 p;
		p = new Vector2(Mouse.GetState().X, Mouse.GetState().Y);

		p.X = (p.X - Resolution.Viewport.X) / m.M11;
		p.Y = (p.Y - Resolution.Viewport.Y) / m.M22; 

		return p;
	}

	public Point GetMousePoint()
	{
		Vector2 p;
		p = GetMousePos();
		return new Point((int)p.X, (int)p.Y);
	}

	public void SetMousePos(Vector2 p)
	{
		Mouse.SetPosition((int)p.X, (int)p.Y);
	}

	public void SetMousePoint(Point p)
	{
		Mouse.SetPosition(p.X, p.Y);
	}

	public float ScrollWheelMovement
	{
		// Wheel change between the last two Update calls, scaled by 0.1; e.g. a raw change of 120
		// yields 12.
		get { return (_cur_scroll_wheel - _last_scroll_wheel) * 0.1f; }
	}

    public bool IsTurntable(PlayerIndex pi)
    {
        return (GamePad.GetCapabilities(pi).GamePadType == (GamePadType)23);
    }

    public bool IsTurntable()
    {
        return IsTurntable(fgGame.Get.DefaultPlayer);
    }

    public fgInput(int uo)
        : base(uo)
	{
        _p_this = this;

        // Every player gets a Vibration and circular dead zones; GamePadDeadZones is public, so a
        // change takes effect at the next Update.
        for (int pi = 0; pi < NB_PLAYERS; pi++)
        {
            _vibration[pi] = new Vibration((PlayerIndex)pi);
            GamePadDeadZones[pi] = GamePadDeadZone.Circular;
        }

    }

	public override void Initialize()
	{
		base.Initialize();
    }

	/// <summary>
	/// Scans players 0 to 3 in order and reports the first connected one holding A or Start; this
	/// is a held check, not an edge, and ppi is left unchanged when false is returned.
	/// </summary>
	public bool IsAOrStartPressed(ref PlayerIndex ppi)
	{
		for (int cur_player = 0; cur_player < NB_PLAYERS; cur_player++)
		{
			if (_game_pad_states[cur_player].IsConnected)
			{
				if (_game_pad_states[cur_player].Buttons.A == ButtonState.Pressed ||
					_game_pad_states[cur_player].Buttons.Start == ButtonState.Pressed)
				{
					ppi = (PlayerIndex)cur_player;
					return true;
				}
			}
		}

		return false;
	}

	public override void Update(GameTime gameTime)
	{
		float delta_time = (float)gameTime.ElapsedGameTime.TotalSeconds;

        // Each previous value is overwritten with the current one before the new read, so edge
        // queries compare consecutive Update calls.
        _last_scroll_wheel = _cur_scroll_wheel;
        _cur_scroll_wheel = Mouse.GetState().ScrollWheelValue;

        _previous_keyboard_state = _keyboard_state;
        _keyboard_state = Keyboard.GetState();
        _previous_mouse_state = _mouse_state;
        _mouse_state = Mouse.GetState();

        for (int cur_player = 0; cur_player < NB_PLAYERS; cur_player++)
		{
			_previous_game_pad_states[cur_player] = _game_pad_states[cur_player];
			
			_game_pad_states[cur_player] = GamePad.GetState((PlayerIndex)cur_player, GamePadDeadZones[cur_player]);
			
			// Vibration timers tick here, so a timed rumble only ends while Update keeps running.
			_vibration[cur_player].Update(delta_time);
		}

		base.Update(gameTime);
	}

	#region GamePad / Keyboard
    /// <summary>
    /// Bit flags combined with |; All is 15 and enables every source.
    /// </summary>
    public enum EPadItem
    {
        LStick = 1,
        RStick = 2,
        DPad = 4,
        Keyboard = 8,
        All = LStick + RStick + DPad + Keyboard
    }

	public enum EDir
	{
        UP,
        DOWN,
        LEFT,
        RIGHT
	}

	public bool IsButtonPressed(Buttons b)
	{
		return IsButtonPressed(fgGame.Get.DefaultPlayer, b);
	}

	public bool IsButtonPressed(PlayerIndex pi, Buttons b)
	{
		// True only in the frame the button goes from up to down; holding it gives false
		// afterwards.
		if (_previous_game_pad_states[(int)pi].IsButtonUp(b) && _game_pad_states[(int)pi].IsButtonDown(b))
			return true;
		return false;
	}

	public bool IsButtonReleased(Buttons b)
	{
		return IsButtonReleased(fgGame.Get.DefaultPlayer, b);
	}

	public bool IsButtonReleased(PlayerIndex pi, Buttons b)
	{
		if (_previous_game_pad_states[(int)pi].IsButtonDown(b) && _game_pad_states[(int)pi].IsButtonUp(b))
			return true;
		return false;
	}

	public bool IsButtonDown(PlayerIndex pi, Buttons b)
	{
		return _game_pad_states[(int)pi].IsButtonDown(b);
	}
	
	public bool IsButtonDown(Buttons b)
	{
		return IsButtonDown(fgGame.Get.DefaultPlayer, b);
	}

	public bool IsDirectionDown(EDir dir)
	{
		return IsDirectionDown(fgGame.Get.DefaultPlayer, dir, fgInput.EPadItem.All, true);
	}

	public bool IsDirectionDown(PlayerIndex pi, EDir dir)
	{
		return IsDirectionDown(pi, dir, fgInput.EPadItem.All, true);
	}

    public bool IsDirectionDown(PlayerIndex pi, EDir dir, EPadItem pad_items, bool this_frame)
    {
        GamePadState s;
        // this_frame picks the current or the previous snapshot, which lets IsDirectionPressed
        // compare the two.
        s = (this_frame) ? _game_pad_states[(int)pi] : _previous_game_pad_states[(int)pi];

        // Stick 0 is the left and 1 the right, each skipped when its flag is absent from
        // pad_items.
        for (int cur_stick = 0; cur_stick < 2; cur_stick++)
        {
            if (cur_stick == 0 && ((pad_items & EPadItem.LStick) == 0))
                continue;
            if (cur_stick == 1 && ((pad_items & EPadItem.RStick) == 0))
                continue;

            Vector2 v;
            v = (cur_stick == 0)
                ? s.ThumbSticks.Left
                : s.ThumbSticks.Right;

            // An axis must pass 0.6 in the asked direction, with positive Y as up; e.g. a left
            // stick at (0.5, 0.7) counts as UP but not RIGHT.
            switch (dir)
            {
                case EDir.UP:
                    if (v.Y > 0.6f)
                        return true;
                    break;

                case EDir.LEFT:
                    if (v.X < -0.6f)
                        return true;
                    break;

                case EDir.RIGHT:
                    if (v.X > 0.6f)
                        return true;
                    break;

                case EDir.DOWN:
                    if (v.Y < -0.6f)
                        return true;
                    break;
            }
        }

        // The DPad is checked only after no enabled stick matched, and any one source is enough.
        if ((pad_items & EPadItem.DPad) != 0)
        {
            switch (dir)
            {
                case EDir.DOWN:
                    if (s.DPad.Down == ButtonState.Pressed)
                        return true;
                    break;

                case EDir.LEFT:
                    if (s.DPad.Left == ButtonState.Pressed)
                        return true;
                    break;

                case EDir.RIGHT:
                    if (s.DPad.Right == ButtonState.Pressed)
                        return true;
                    break;

                case EDir.UP:
                    if (s.DPad.Up == ButtonState.Pressed)
                        return true;
                    break;
            }
        }

        return false;
    }

    public bool IsDirectionUp(PlayerIndex pi, EDir dir, EPadItem pad_items, bool this_frame)
    {
        return !IsDirectionDown(pi, dir, pad_items, this_frame);
    }

    public bool IsDirectionPressed(EDir dir, EPadItem pad_items)
    {
        return IsDirectionPressed(fgGame.Get.DefaultPlayer, dir, pad_items);
    }

    public bool IsDirectionPressed(PlayerIndex pi, EDir dir, EPadItem pad_items)
    {
        // Edge test over the same sources: down this frame and not down in the previous snapshot.
        return (IsDirectionDown(pi, dir, pad_items, true) && IsDirectionUp(pi, dir, pad_items, false));
    }
    #endregion

    #region Mouse
    public enum EMouseButton
    {
        LeftButton,
        MiddleButton,
        RightButton,
    }

    static ButtonState _GetMouseButton(MouseState ms, EMouseButton mb)
    {
        switch (mb)
        {
            case EMouseButton.LeftButton: return ms.LeftButton;
            case EMouseButton.MiddleButton: return ms.MiddleButton;
            // Any value other than Left or Middle falls through to the right button.
            default: return ms.RightButton;
        }
    }

    public bool IsMouseButtonPressed(EMouseButton mb)
    {
        // True only in the frame the button changes from released to pressed.
        return _GetMouseButton(_previous_mouse_state, mb) == ButtonState.Released && _GetMouseButton(_mouse_state, mb) == ButtonState.Pressed;
    }

    public bool IsMouseButtonReleased(EMouseButton mb)
    {
        return _GetMouseButton(_previous_mouse_state, mb) == ButtonState.Pressed && _GetMouseButton(_mouse_state, mb) == ButtonState.Released;
    }

    public bool IsMouseButtonDown(EMouseButton mb)
    {
        return _GetMouseButton(_mouse_state, mb) == ButtonState.Pressed;
    }

    #endregion

    #region Keyboard
    public bool IsKeyPressed(Keys k)
    {
        return _previous_keyboard_state.IsKeyUp(k) && _keyboard_state.IsKeyDown(k);
    }

    public bool IsKeyReleased(Keys k)
    {
        return _previous_keyboard_state.IsKeyDown(k) && _keyboard_state.IsKeyUp(k);
    }

    public bool IsKeyDown(Keys k)
    {
        return _keyboard_state.IsKeyDown(k);
    }
    #endregion
}

/// <summary>
/// Runs a gamepad rumble for a set time: Start sets both motors and the timer, and Update, called
/// from fgInput.Update, counts it down and calls Stop once it reaches zero or below.
/// </summary>
public class Vibration
{
	private float _timer;
	private PlayerIndex _pi;

	public Vibration(PlayerIndex pi)
	{
		_pi = pi;
	}

	public void Start(float time, float low_freq, float high_freq)
	{
		_timer = time;
		GamePad.SetVibration(_pi, low_freq, high_freq);
	}

	public void Update(float delta_time)
	{
		// A timer of zero or less is never counted, so Start with such a time leaves the motors
		// running until Stop is called; e.g. time 0.5 at 60 updates per second stops after about
		// 30 updates.
		if (_timer > 0)
		{
			_timer -= delta_time;
			if (_timer <= 0)
				Stop();
		}
	}

	public void Stop()
	{
		GamePad.SetVibration(_pi, 0, 0);
	}
}

}
