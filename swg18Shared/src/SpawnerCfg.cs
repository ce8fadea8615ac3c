/*
 * Holds spawner tuning values: the bear-to-troll ratio, the minimum and maximum spawn periods
 * (normal and Hard), and a weight table for each bear and troll type. SpawnerConfig pairs a Begin
 * and an End state, and Interpolate builds a new state from two states by passing each field
 * through fgMath.UnitLerp at t. GetIndexVal, SetIndexVal and GetIndexValName reach the same 18
 * values through one flat index from 0 to 17, so all three switches must keep the same order.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

using velralix;

namespace swg18Shared
{
	public class SpawnerConfigState
	{
		/// <summary>
		/// Must equal the number of cases in the index switches: 5 scalars, 8 bear weights and 5
		/// troll weights.
		/// </summary>
		public const int NbIndexedVals = 18;

		public float BearTrollRatio = 0.2f;
		public float SpawnPeriodMin = 0.2f;
		public float SpawnPeriodMax = 1.5f;

		/// <summary>
		/// The content pipeline may omit this field from an asset, which leaves the 0.2 default in
		/// place.
		/// </summary>
		[ContentSerializer(Optional = true)]
		public float SpawnPeriodMinHard = 0.2f;

		[ContentSerializer(Optional = true)]
		public float SpawnPeriodMaxHard = 1.5f;

		/// <summary>
		/// The arrays are sized from the enums' COUNT members, so adding a type before COUNT grows
		/// them.
		/// </summary>
		public float[] BearTypeFrequency = new float[(int)BearType.COUNT];
		public float[] TrollTypeFrequency = new float[(int)TrollType.COUNT];

		/// <summary>
		/// After this constructor runs, NORMAL and TURNING_HEAD bears hold 0.5 each and all other
		/// bears hold 0. Each of the five troll types holds 1/5 = 0.2.
		/// </summary>
		public SpawnerConfigState()
		{
			for (int i = 0; i < BearTypeFrequency.Length; ++i)
			{
				BearTypeFrequency[i] = 1f / BearTypeFrequency.Length;
				BearTypeFrequency[i] = ((i == (int)BearType.NORMAL) || (i == (int)BearType.TURNING_HEAD)) ? 0.5f : 0;
			}

			for (int i = 0; i < TrollTypeFrequency.Length; ++i)
			{
				TrollTypeFrequency[i] = 1f / TrollTypeFrequency.Length;
			}
		}

		/// <summary>
		/// The new state's arrays take their lengths from the enums, so c1 and c2 need arrays at
		/// least that long. The frequencies are not renormalized here.
		/// </summary>
		public static SpawnerConfigState Interpolate(float t, SpawnerConfigState c1, SpawnerConfigState c2)
		{
			SpawnerConfigState o = new SpawnerConfigState();

			o.BearTrollRatio = fgMath.UnitLerp(t, c1.BearTrollRatio, c2.BearTrollRatio);
			for (int i = 0; i < o.BearTypeFrequency.Length; ++i)
			{
				o.BearTypeFrequency[i] = fgMath.UnitLerp(t, c1.BearTypeFrequency[i], c2.BearTypeFrequency[i]);
			}
			for (int i = 0; i < o.TrollTypeFrequency.Length; ++i)
			{
				o.TrollTypeFrequency[i] = fgMath.UnitLerp(t, c1.TrollTypeFrequency[i], c2.TrollTypeFrequency[i]);
			}
			o.SpawnPeriodMax = fgMath.UnitLerp(t, c1.SpawnPeriodMax, c2.SpawnPeriodMax);
			o.SpawnPeriodMin = fgMath.UnitLerp(t, c1.SpawnPeriodMin, c2.SpawnPeriodMin);
			o.SpawnPeriodMaxHard = fgMath.UnitLerp(t, c1.SpawnPeriodMaxHard, c2.SpawnPeriodMaxHard);
			o.SpawnPeriodMinHard = fgMath.UnitLerp(t, c1.SpawnPeriodMinHard, c2.SpawnPeriodMinHard);

			return o;
		}

		/// <summary>
		/// Rescaling is left to fgMath; each table is handled on its own.
		/// </summary>
		public void NormalizeFrequencies()
		{
			fgMath.NormalizeFrequencies(BearTypeFrequency);
			fgMath.NormalizeFrequencies(TrollTypeFrequency);
		}

		/// <summary>
		/// Uses only the non-Hard period bounds.
		/// </summary>
		public float GenSpawnTime()
		{
			return fgMath.RangeRand(SpawnPeriodMin, SpawnPeriodMax);
		}

		/// <summary>
		/// An index outside 0 to 17 returns 0.
		/// </summary>
		public float GetIndexVal(int i)
		{
			switch (i)
			{
			case 0: return BearTrollRatio;
			case 1: return SpawnPeriodMin;
			case 2: return SpawnPeriodMax;
			case 3: return SpawnPeriodMinHard;
			case 4: return SpawnPeriodMaxHard;

			case 5: return BearTypeFrequency[(int)BearType.NORMAL];
			case 6: return BearTypeFrequency[(int)BearType.STARVING];
			case 7: return BearTypeFrequency[(int)BearType.SKELETON];
			case 8: return BearTypeFrequency[(int)BearType.BABY];
			case 9: return BearTypeFrequency[(int)BearType.SPEEDY];
			case 10: return BearTypeFrequency[(int)BearType.TURNING_HEAD];
			case 11: return BearTypeFrequency[(int)BearType.LOST_BEAR];
			case 12: return BearTypeFrequency[(int)BearType.LOST_BEAR_STARVING];

			case 13: return TrollTypeFrequency[(int)TrollType.ANGRY];
			case 14: return TrollTypeFrequency[(int)TrollType.NORMAL];
			case 15: return TrollTypeFrequency[(int)TrollType.ANGRY_ARMORED];
			case 16: return TrollTypeFrequency[(int)TrollType.DISGUISE];
			case 17: return TrollTypeFrequency[(int)TrollType.KING];

			default: return 0;
			}
		}

		/// <summary>
		/// An index outside 0 to 17 falls to the default case and changes nothing.
		/// </summary>
		public void SetIndexVal(int i, float v)
		{
			switch (i)
			{
			default: return;
			case 0: BearTrollRatio = v; break;
			case 1: SpawnPeriodMin = v; break;
			case 2: SpawnPeriodMax = v; break;
			case 3: SpawnPeriodMinHard = v; break;
			case 4: SpawnPeriodMaxHard = v; break;

			case 5: BearTypeFrequency[(int)BearType.NORMAL] = v; break;
			case 6: BearTypeFrequency[(int)BearType.STARVING] = v; break;
			case 7: BearTypeFrequency[(int)BearType.SKELETON] = v; break;
			case 8: BearTypeFrequency[(int)BearType.BABY] = v; break;
			case 9: BearTypeFrequency[(int)BearType.SPEEDY] = v; break;
			case 10: BearTypeFrequency[(int)BearType.TURNING_HEAD] = v; break;
			case 11: BearTypeFrequency[(int)BearType.LOST_BEAR] = v; break;
			case 12: BearTypeFrequency[(int)BearType.LOST_BEAR_STARVING] = v; break;

			case 13: TrollTypeFrequency[(int)TrollType.ANGRY] = v; break;
			case 14: TrollTypeFrequency[(int)TrollType.NORMAL] = v; break;
			case 15: TrollTypeFrequency[(int)TrollType.ANGRY_ARMORED] = v; break;
			case 16: TrollTypeFrequency[(int)TrollType.DISGUISE] = v; break;
			case 17: TrollTypeFrequency[(int)TrollType.KING] = v; break;
			}
		}

		/// <summary>
		/// Builds the name from the enum's own order. For example, index 5 gives (BearType)0, which
		/// is "BearFreq NORMAL", and index 13 gives "TrolFreq ANGRY". An index out of range returns
		/// "".
		/// </summary>
		public static string GetIndexValName(int i)
		{
			switch (i)
			{
			case 0: return "BearTrollRatio";
			case 1: return "SpawnPeriodMin";
			case 2: return "SpawnPeriodMax";
			case 3: return "SpawnPeriodMinHard";
			case 4: return "SpawnPeriodMaxHard";

			case 5:
			case 6:
			case 7:
			case 8:
			case 9:
			case 10:
			case 11:
			case 12: return "BearFreq " + (BearType)(i - 5);

			case 13:
			case 14:
			case 15:
			case 16:
			case 17: return "TrolFreq " + (TrollType)(i - 13);

			default: return "";
			}
		}
	}

	public class SpawnerConfig
	{
		public SpawnerConfigState Begin = new SpawnerConfigState();
		public SpawnerConfigState End = new SpawnerConfigState();
	}

	public enum BearType
	{
		NORMAL = 0,
		STARVING,
		SKELETON,
		BABY,
		SPEEDY,
		TURNING_HEAD,
		LOST_BEAR,
		LOST_BEAR_STARVING,
		/// <summary>
		/// Used only to size the frequency array, never as a bear type.
		/// </summary>
		COUNT
	}

	public enum TrollType
	{
		ANGRY = 0,
		NORMAL,
		ANGRY_ARMORED,
		DISGUISE,
		KING,
		/// <summary>
		/// Used only to size the frequency array, never as a troll type.
		/// </summary>
		COUNT
	}
}
