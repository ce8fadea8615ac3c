/*
 * A fallback game shown after an unhandled exception: it keeps the exception text with a version
 * number appended and draws an apology on a black 1280x720 screen. The player can quit or send the
 * report as a Live message. Update pumps the gamer services each frame. It exits on B on any pad
 * or on Enter. On the first A press it opens the compose-message guide for the pad that pressed
 * it. A privilege check stores its result in a nullable flag, which Draw reads to choose between
 * the send prompt and a notice that the profile cannot send.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;


namespace velralix
{
public class ExceptionGame : Game
{
	const string gamerTag = "PelnovikGames";
	const string email = "xnasupport@pelnovik.example";

	private string exception_string;
	SpriteBatch batch;
	SpriteFont font;
	/// <summary>
	/// Set on the first A press and never cleared, so a message is attempted at most once per run,
	/// even when the guide was already visible and nothing opened.
	/// </summary>
	bool A_Pressed = false;
	/// <summary>
	/// Null until A is first pressed and the privilege check runs; Draw treats null like allowed
	/// and keeps showing the send prompt.
	/// </summary>
	bool? isSendMessageAllowed = null;
	PlayerIndex? controllingPlayer = null;

	public ExceptionGame(Exception e, int version)
	{
		exception_string = e.ToString();

		// Folds the accented letters à and é to plain ones, then appends the version on a new
		// line.
		exception_string = exception_string.Replace("à", "a").Replace("é", "e").Replace("e", "e") + "\n\rVersion:" + version.ToString();

		GraphicsDeviceManager graphics = new GraphicsDeviceManager(this);
		graphics.PreferredBackBufferWidth = 1280;
		graphics.PreferredBackBufferHeight = 720;

		Content.RootDirectory = "Content";
	}

	protected override void Initialize()
	{
		// Initialize the GamerServices library.
		if (!GamerServicesDispatcher.IsInitialized)
			GamerServicesDispatcher.Initialize(Services);
		// Attach the control's window handle.
		GamerServicesDispatcher.WindowHandle = Window.Handle;

		base.Initialize();
	}

	protected override void LoadContent()
	{
		batch = new SpriteBatch(GraphicsDevice);
		font = Content.Load<SpriteFont>("font/DebugBig");
	}

	private bool ButtonIsPressed(Buttons b)
	{
		PlayerIndex pi;
		return ButtonIsPressed(b, out pi);
	}
	/// <summary>
	/// Polls pads One to Four in order and reports the first with the button down, so A held on
	/// pads Two and Three gives Two; with none down, pi is set to value 0 and false is returned.
	/// </summary>
	private bool ButtonIsPressed(Buttons b, out PlayerIndex pi)
	{
		for (int i = 0; i <= 3; i++)
			if (GamePad.GetState((PlayerIndex)i).IsButtonDown(b))
			{
				pi = (PlayerIndex)i;
				return true;
			}
		pi = 0;
		return false;
	}
	protected override void Update(GameTime gameTime)
	{
		// Pumped every frame so the guide and sign-in state stay current before input is read.
		GamerServicesDispatcher.Update();

		if (ButtonIsPressed(Buttons.B) || Keyboard.GetState().IsKeyDown(Keys.Enter))
		{
			this.Exit();
		}
		PlayerIndex pi;
		if (!A_Pressed && ButtonIsPressed(Buttons.A, out pi))
		{
			A_Pressed = true;
			SendMessage(pi);
		}

		base.Update(gameTime);
	}

	void SendMessage(PlayerIndex theControllingPlayer)
	{
		if (Guide.IsVisible)
			return;
		if (IsSendMessageAllowed(theControllingPlayer))
		{
			string error_string = "Error Report: " + exception_string;

			// The body is capped at 255 characters including the "Error Report: " prefix, so a
			// 1,000-character report is cut to its first 255. No recipients are passed, so the
			// player enters one by hand as the screen text asks.
			Guide.ShowComposeMessage(theControllingPlayer, error_string.Substring(0, Math.Min(255, error_string.Length)), null);
		}
	}

	private bool IsSendMessageAllowed(PlayerIndex theControllingPlayer)
	{
		//the controlling player changed
		if (!isSendMessageAllowed.HasValue || theControllingPlayer != controllingPlayer)
		{
			SignedInGamer signedInGamer = SignedInGamer.SignedInGamers[theControllingPlayer];

			// Sending needs a gamer signed in to Live whose communication privilege is Everyone;
			// any other setting yields false.
			if (signedInGamer == null || !signedInGamer.IsSignedInToLive ||
				signedInGamer.Privileges.AllowCommunication != GamerPrivilegeSetting.Everyone)
			{
				isSendMessageAllowed = false;
			}
			else
			{
				isSendMessageAllowed = true;
			}
		}
		return isSendMessageAllowed.Value;
	}

	protected override void Draw(GameTime gameTime)
	{
		GraphicsDevice.Clear(Color.Black);

		Vector2 TextPosition = new Vector2(
			GraphicsDevice.Viewport.TitleSafeArea.X,
			GraphicsDevice.Viewport.TitleSafeArea.Y);

		batch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise, null);
		// Both text blocks start at the title-safe top-left corner, the second 80 pixels lower.
		batch.DrawString(font, "The game encountered an unexpected error and had " + Environment.NewLine + "to shut down. We are sorry for the inconvenience.", TextPosition, Color.White);
		// Blue notice only once the check has run and failed; before any A press the flag is null
		// and the prompt is shown.
		if (isSendMessageAllowed != null && isSendMessageAllowed == false)
			batch.DrawString(font, "Profile unable to send messages. Thanks for trying!", TextPosition + new Vector2(0, 80), Color.Blue);
		else
			batch.DrawString(font, "Press A to send the error message to the developer. " + Environment.NewLine +
				"You must choose to manually enter the gamertag " + Environment.NewLine +
				"PelnovikGames to send the message to.", TextPosition + new Vector2(0, 80), Color.White);
		batch.End();

		base.Draw(gameTime);
	}
}

}
