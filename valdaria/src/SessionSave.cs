/*
 * Holds one play session: its difficulty and one LevelSave for each of the 15 levels. The session
 * totals are summed on demand. The first unplayed level is found, and whether the session can be
 * resumed is decided from it.
 */
using System.Text;
using velralix;

namespace valdaria
{
	public class SessionSave
	{
		public Difficulty Difficulty;
		/// <summary>
		/// Each entry is filled in the constructor, so none is null after construction.
		/// </summary>
		public LevelSave[] Levels = new LevelSave[15];

		public SessionSave()
		{
			for (int il = 0; il < Levels.Length; il++)
			{
				Levels[il] = new LevelSave();
			}
		}

		public static string GetDifficultyName(Difficulty d)
		{
			switch (d)
			{
			case Difficulty.NORMAL:
				return Game1.Get.GetString("Normal");

			case Difficulty.HARD:
				return Game1.Get.GetString("Hard");
			}

			// Returns an empty string for any difficulty other than NORMAL and HARD.
			return "";
		}

		public string GetDifficultyName()
		{
			return GetDifficultyName(Difficulty);
		}

		public LevelSave CumulatedLevelSave
		{
			get
			{
				// A new LevelSave is built and summed on each access.
				LevelSave ls = new LevelSave();

				for (int il = 0; il < Levels.Length; il++)
				{
					ls.BearsFed += Levels[il].BearsFed;
					ls.BearsMissed += Levels[il].BearsMissed;
					ls.FoodWasted += Levels[il].FoodWasted;
					ls.Score += Levels[il].Score;
					ls.TrollsFed += Levels[il].TrollsFed;
					ls.TrollsSlapped += Levels[il].TrollsSlapped;
					ls.TrollsNotSlapped += Levels[il].TrollsNotSlapped;
					ls.BearsSlapped += Levels[il].BearsSlapped;
				}

				return ls;
			}
		}

		/// <summary>
		/// Copies the difficulty and levels of ss, padding older saves with fewer than 15 levels.
		/// </summary>
		public void LoadFrom(SessionSave ss)
		{
			Difficulty = ss.Difficulty;
			// With 15 or more levels, the array is shared with ss, not copied.
			Levels = ss.Levels;
			// Backward compatibility
			if (ss.Levels.Length < 15)
			{
				LevelSave[] olds = ss.Levels;
				Levels = new LevelSave[15];

				for (int il = 0; il < olds.Length; il++)
				{
					Levels[il] = olds[il];
				}

				for (int il = olds.Length; il < 15; il++)
				{
					Levels[il] = new LevelSave();
				}
			}
		}

		public int CurrentLevel
		{
			get
			{
				// Returns the first level with no bear fed or missed, or 15 when every level is
				// done.
				for (int il = 0; il < Levels.Length; il++)
				{
					if (!Levels[il].IsDone)
					{
						return il;
					}
				}

				return Levels.Length;
			}
		}
		
		public bool IsResumable
		{
			get
			{
				int current_level = CurrentLevel;
				
				// A session that was never started or is complete cannot be resumed.
				if (current_level == 0  ||
					current_level >= 15)
				{
					return false;
				}

				LevelSave ls_total = CumulatedLevelSave;

				// The player was annihiled, can't resume this session.
				if (ls_total.TrollsFed >= 3 ||
					ls_total.BearsMissed >= 10)
				{
					return false;
				}

				return true;
			}
		}
	};
}
