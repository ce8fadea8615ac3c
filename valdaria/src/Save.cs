/*
 * Holds the player's persistent options and progress: display and audio settings, one best session
 * per Difficulty value, and the session in progress. The constructor fills every best-score slot
 * with an empty SessionSave, so best-score comparisons never meet a null slot.
 */
using System;
using velralix;

namespace valdaria
{
	public class Save
	{
		public string Name = "";

		public int ResolutionX = 0;
		public int ResolutionY = 0;

		public int SFXVolume = 9;
		public int MusicVolume = 3;
		public bool Vibration = true;
		public bool GfxQuality = true;

		public Guid Guid = Guid.Empty;

		public bool FullScreen = true;

		/// <summary>
		/// Indexed by the Difficulty value.
		/// </summary>
		public SessionSave[] BestScore = new SessionSave[(int)Difficulty.NB_DIF];

		public SessionSave CurGame = new SessionSave();

		public string Mail { get { return ""; } }
		public string GetSerialText() { return ""; }

		public Save()
		{
			for (int ig = 0; ig < BestScore.Length; ig++)
			{
				BestScore[ig] = new SessionSave();
			}
        }

        public static int MAX_VOLUME = 10;

    }
}
