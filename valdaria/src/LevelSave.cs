using System;
using swg18Shared;

namespace valdaria
{
	public class LevelSave
	{
		public int Score;
		public int BearsFed;
		public int BearsMissed;

		public int TrollsFed;
		public int TrollsSlapped;
		public int TrollsNotSlapped;
		public int FoodWasted;
		public int BearsSlapped;

		public bool IsDone
		{
			get
			{
				// A level counts as played once any bear has been fed or missed.
				return BearsFed != 0 || BearsMissed != 0;
			}
		}

		public Grade Grade
		{
			get
			{
				float fd = 0;

				// Example: 2 wasted, 1 missed, 0 fed gives 6, grade A.
				fd += 0.5f * FoodWasted;
				fd += 5f * BearsMissed;
				fd += 16f * TrollsFed;

				//* If the player gets: No food wasted, no bear missed, no troll fed AND slapped all the (slappable) trolls: A++ 
				//* No food wasted, no bear missed, no troll fed (but didn't slap all the trolls): A+
				//* 0 < 0.5*FoodWasted + 5*BearsMissed + 16*TrollsFed <= 9 : A 
				//* 9 < 0.5*FoodWasted + 5*BearsMissed + 16*TrollsFed <= 20 : B 
				//* 20 < 0.5*FoodWasted + 5*BearsMissed + 16*TrollsFed <= 30 : C 
				//* 30 < 0.5*FoodWasted + 5*BearsMissed + 16*TrollsFed : D 

				if (fd == 0)
				{
					// A++ also needs the level to have had slappable trolls.
					if (TrollsNotSlapped == 0 && Spawner.Get.HasSlappableTrolls())
					{
						return Grade.A_PLUS_PLUS;
					}

					return Grade.A_PLUS;
				}

				if (fd <= 9)
				{
					return Grade.A;
				}

				if (fd <= 20)
				{
					return Grade.B;
				}

				if (fd <= 30)
				{
					return Grade.C;
				}

				return Grade.D;
			}
		}

		public override string ToString()
		{
			return String.Format("Score: {0}\nBearsFed: {1}\nBearsMissed: {2}\nTrollsFed: {3}\nTrollsSlapped: {4}\nFoodWasted: {5}\nBearsSlapped: {6}",
				                Score, BearsFed, BearsMissed, TrollsFed, TrollsSlapped, FoodWasted, BearsSlapped);
		}
	};
}
