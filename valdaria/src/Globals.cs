using swg18Shared;

namespace valdaria
{
	/// <summary>
	/// Rules shared by the level code. The tables are indexed by Difficulty, BearType and TrollType.
	/// </summary>
	public class Globals
	{
		public static float LevelLength { get; set; }
		public static bool Cheat { get; set; }

		public static float[] SPEEDY_BEAR_ON_SCREEN_TIME = { 1f, 0.75f };
		public static int[] BEAR_FED_BONUS = { 100, 150, 200, 150, 200, 150, 200, 250 };
		public static int[] TROLL_SLAPPED_BONUS_MALUS = { 150, 100, 250, 200, 300 };

		/// <summary>
		/// Slaps it takes to send a troll away.
		/// </summary>
		public static int SLAPS(TrollType t)
		{
			switch (t)
			{
				case TrollType.ANGRY_ARMORED: return 3;
				case TrollType.KING: return 5;
				default: return 1;
			}
		}
	}

	/// <summary>
	/// Values of GMGame.CurLevelId.
	/// </summary>
	public enum Levels
	{
		TUTORIAL = 0,
		LEVEL_1 = 1,
	}
}
