/*
 * Keeps the options dialog in step with the Save object: each left, right or select message
 * changes a volume or vibration setting, which is applied through Game1 and saved at once. While
 * the dialog is open, Update rewrites its texts every frame from Save.
 */
using System;
using velralix;

namespace valdaria
{
	/// <summary>
	/// The options dialog: sound and music volume from 0 to Save.MAX_VOLUME and vibration on or
	/// off, changed with left and right. Each change is applied and saved at once.
	/// </summary>
	public class Options
	{
		fgMenuDialog _dialog;

		public Options()
		{
			_dialog = fgGame.Get.Content.Load<fgMenuDialog>("dlg/options");
			_dialog.LoadContent();
		}

		public void Open(EBGFX background)
		{
			// Variables are set before Open so the first frame already shows the saved values.
			_SetVariables();
			_dialog.Open(UICallback, background);
			_dialog.SetLeftRightMsg("SFXVolume", true);
			_dialog.SetLeftRightMsg("MusicVolume", true);
			_dialog.SetLeftRightMsg("Vibration", true);
		}

		public void Update(float delta_time)
		{
			if (_dialog.IsOpen)
				_SetVariables();
		}

		void _SetVariables()
		{
			Save save = Game1.Get.Save;
			_dialog.SetVariable("SFXVolume0", save.SFXVolume);
			_dialog.SetVariable("MusicVolume0", save.MusicVolume);
			_dialog.SetVariable("Vibration0", fgGame.Get.GetString(save.Vibration ? "Yes" : "No"));
			_dialog.GenerateTexts();
		}

		bool UICallback(fgMenuDialog sender, string message)
		{
			Save save = Game1.Get.Save;
			switch (message)
			{
				case "sfx":
				// Select steps up like right; the Min keeps a volume at Save.MAX_VOLUME.
				case "sfxR": save.SFXVolume = Math.Min(save.SFXVolume + 1, Save.MAX_VOLUME); break;
				case "sfxL": save.SFXVolume = Math.Max(save.SFXVolume - 1, 0); break;
				case "music":
				case "musicR": save.MusicVolume = Math.Min(save.MusicVolume + 1, Save.MAX_VOLUME); break;
				case "musicL": save.MusicVolume = Math.Max(save.MusicVolume - 1, 0); break;
				case "vibration":
				case "vibrationL":
				// Left, right and select all flip the flag.
				case "vibrationR": save.Vibration = !save.Vibration; break;
				case "back":
					sender.Close();
					return true;
				default:
					// Unknown messages return false and leave Save untouched and unsaved.
					return false;
			}
			// Closing with back skips both calls.
			Game1.Get.SetUpVolumes();
			Game1.Get.SaveGame();
			return true;
		}
	}
}
