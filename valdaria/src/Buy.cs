using velralix;

namespace valdaria
{
	/// <summary>
	/// Follows the purchase started from the menu (the buy button, or X): while the game stays in
	/// trial mode nothing happens; once the marketplace reports it bought, the buy dialog thanks
	/// the player.
	/// </summary>
	public class Buy
	{
		fgMenuDialog _dialog;
		bool _trial;

		public void LoadContent()
		{
			_dialog = fgGame.Get.Content.Load<fgMenuDialog>("dlg/buy");
			_dialog.LoadContent();
			_trial = fgGame.Get.IsTrialMode();
		}

		public void Update(float delta_time)
		{
			if (_trial && !fgGame.Get.IsTrialMode())
			{
				_trial = false;
				_dialog.Open(UICallback, EBGFX.FADE);
			}
		}

		bool UICallback(fgMenuDialog sender, string message)
		{
			if (message != "back")
				return false;
			sender.Close();
			return true;
		}
	}
}
