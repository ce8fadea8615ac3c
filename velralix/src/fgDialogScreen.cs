/*
 * Shows an fgMenuDialog as a popup screen. Update passes frame time to the dialog only while no
 * other screen has focus. PostDraw first dims or blooms the back buffer according to the EBGFX
 * mode, skipped in edition mode or at zero alpha. It then draws the dialog slid and faded by the
 * transition state.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace velralix
{
/// <summary>
/// A simple screen which displays some instructions
/// </summary>
public class fgDialogScreen : GameScreen
{
	private fgMenuDialog _dialog;
	public fgMenuDialog MenuDialog { get { return _dialog; } }
	private EBGFX _ebgfx;
	public bool LateralTransition = true;

	/// <summary>
    /// Constructor
    /// </summary>
	public fgDialogScreen( fgMenuDialog dialog, EBGFX ebgfx)
    {
		_ebgfx = ebgfx;
		_dialog = dialog;
		IsPopup = true;

		// Dialogs without transition switch instantly, both times being zero.
		TransitionOffTime = TransitionOnTime = TimeSpan.FromSeconds(dialog.Transition ? 0.35f : 0f);
    }

    /// <summary>
    /// Update
    /// </summary>
    public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
    {
		base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
		if (otherScreenHasFocus) return;
		_dialog.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
	}

	public override void PostDraw( float delta_time )
	{
		base.PostDraw(delta_time);
		// draw background
		if (!fgInterface.Get.IsInEdition && TransitionAlpha != 0)
		switch (_ebgfx)
		{
			default: break;
			case EBGFX.BLOOM:
				// Bloom blends from off to on settings as TransitionAlpha rises; at 255 the back
				// buffer is faded by 170.
				BloomComponent.Get.Settings = BloomSettings.Interpolate(TransitionAlpha / 255f, fgInterface.Get.BloomSettingsOff, fgInterface.Get.BloomSettingsOn );
				this.ScreenManager.FadeBackBufferToBlack((byte)(TransitionAlpha * 2 / 3));
				BloomComponent.Get.Draw( delta_time, null ); break;
			case EBGFX.FADE:
				// At full alpha the fade is 255 * 5 / 6 = 212, darker than the bloom mode.
				this.ScreenManager.FadeBackBufferToBlack((byte)(TransitionAlpha * 5 / 6)); break;
		}

		// draw dialog
		fgInterface.Get.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise, null, Resolution.GetTransformationMatrix());
		float coef = MathHelper.SmoothStep(0.0f, 1.0f, TransitionPosition);
		// With LateralTransition the dialog slides sideways by up to the title-safe centre X,
		// eased by SmoothStep and signed by TransitionDirection; at position 0 it sits at the
		// origin.
		Vector2 pos_dlg = new Vector2((LateralTransition ? coef : 0 ) * TransitionDirection * fgGame.TitleSafeArea.Center.X + 0, 0);
		// Fully opaque at position 0 and transparent at 1.
		_dialog.Draw(fgInterface.Get.SpriteBatch, pos_dlg, (byte)((1f - coef) * 255));
		fgInterface.Get.SpriteBatch.End();
	}
}

}
