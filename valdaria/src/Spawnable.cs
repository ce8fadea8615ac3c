using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using velralix;

namespace valdaria
{
	/// <summary>
	/// A creature of the level. Its state follows the level time: NOT_BORN until SpawnTime,
	/// SPAWN_IN for SpawnInDuration, VISIBLE for OnScreenDuration (until SpawnOutTime), then
	/// SPAWN_OUT for SpawnOutDuration and DEAD. Feeding (EATING), a missed bear (MISSED) and a
	/// slapped troll (TROLL_SLAPPED) end the visible time early; one that leaves without any of
	/// them is Missed().
	/// </summary>
	public abstract class Spawnable
	{
		public const int LOCATIONS_PER_ZONE = 3;

		const float EATING_DURATION = 1f;
		const float SLAPPED_HEAD_DURATION = 0.5f;
		const float SPAWN_DEPTH = 40f;

		/// <summary>
		/// Feet of each spot, by zone then location, in the layer order Background draws them.
		/// </summary>
		static readonly Vector2[,] _spots = new Vector2[(int)Zone.NB_ZONES, LOCATIONS_PER_ZONE]
		{
			{ new Vector2(480, 240), new Vector2(320, 220), new Vector2(640, 220) },	// NORTH
			{ new Vector2(800, 360), new Vector2(790, 480), new Vector2(780, 600) },	// EAST
			{ new Vector2(480, 560), new Vector2(340, 680), new Vector2(620, 680) },	// SOUTH
			{ new Vector2(150, 300), new Vector2(170, 420), new Vector2(190, 540) },	// WEST
		};

		public SpawnableState State { get; protected set; }
		public Zone Zone { get; set; }
		public int Location { get; set; }
		public float SpawnTime { get; set; }
		public float SpawnInDuration { get; set; }
		public float OnScreenDuration { get; set; }
		public float SpawnOutDuration { get; set; }
		public float SpawnOutTime { get { return SpawnTime + SpawnInDuration + OnScreenDuration; } }

		protected bool SlappedHead { get; set; }
		protected bool IsSlapped { get; set; }
		protected bool IsMissed { get; private set; }
		protected bool IsEating { get; private set; }
		/// <summary>
		/// How long a slapped troll stays before it leaves.
		/// </summary>
		protected float SlapDuration { get { return 0.5f; } }

		protected float _time_in_slapped_head_not_state;
		protected float _time_eating;
		float _time_spawn_out;
		float _level_time;

		protected Spawnable()
		{
			State = SpawnableState.NOT_BORN;
			SpawnInDuration = 0.25f;
			OnScreenDuration = 1.5f;
			SpawnOutDuration = 0.25f;
		}

		public virtual bool IsInDemo { get { return true; } }
		public abstract string Name { get; }

		public virtual bool FeedIfPositive(bool mini_pill) { return false; }
		public virtual bool FeedIfNeutral(bool mini_pill) { return false; }
		public virtual bool FeedIfNegative(bool mini_pill) { return false; }
		public virtual bool SlapIfPositive() { return false; }
		public virtual bool SlapIfNegative() { return false; }
		public virtual bool HoldFeed(float delta_time) { return false; }
		public virtual void Missed() { }
		/// <summary>
		/// True keeps the creature visible past its on-screen time.
		/// </summary>
		public virtual bool LockedInVisibleState() { return false; }
		public abstract void DrawSpecific(SpriteBatch sb, Vector2 p, Color c);

		public void Update(float delta_time, float level_time)
		{
			_level_time = level_time;

			// a slapped head shows for a moment, except on a troll whose slap ends its stay
			if (SlappedHead && State != SpawnableState.TROLL_SLAPPED)
			{
				_time_in_slapped_head_not_state += delta_time;
				if (_time_in_slapped_head_not_state > SLAPPED_HEAD_DURATION)
					SlappedHead = false;
			}
			if (IsEating)
				_time_eating += delta_time;

			switch (State)
			{
				case SpawnableState.NOT_BORN:
					if (level_time >= SpawnTime)
						State = SpawnableState.SPAWN_IN;
					break;
				case SpawnableState.SPAWN_IN:
					if (level_time >= SpawnTime + SpawnInDuration)
						State = SpawnableState.VISIBLE;
					break;
				case SpawnableState.VISIBLE:
					if (level_time >= SpawnOutTime && !LockedInVisibleState())
					{
						Missed();
						_SetStateSpawnOut();
					}
					break;
				case SpawnableState.TROLL_SLAPPED:
					if (level_time >= SpawnOutTime)
						_SetStateSpawnOut();
					break;
				case SpawnableState.EATING:
					if (_time_eating >= EATING_DURATION)
						_SetStateSpawnOut();
					break;
				case SpawnableState.MISSED:
					_SetStateSpawnOut();
					break;
				case SpawnableState.SPAWN_OUT:
					_time_spawn_out += delta_time;
					if (_time_spawn_out >= SpawnOutDuration)
						State = SpawnableState.DEAD;
					break;
			}
		}

		/// <summary>
		/// 1 while still under its spot, 0 once fully out.
		/// </summary>
		float _HiddenPart()
		{
			if (State == SpawnableState.SPAWN_IN && SpawnInDuration > 0)
				return MathHelper.Clamp(1f - (_level_time - SpawnTime) / SpawnInDuration, 0f, 1f);
			if (State == SpawnableState.SPAWN_OUT && SpawnOutDuration > 0)
				return MathHelper.Clamp(_time_spawn_out / SpawnOutDuration, 0f, 1f);
			return 0f;
		}

		/// <summary>
		/// The feet on its spot, or with b_on_spot false where they are drawn now, lower while it
		/// comes in and goes out.
		/// </summary>
		public Vector2 GetSpawnPosition(bool b_on_spot)
		{
			Vector2 p = _spots[(int)Zone, Location];
			if (!b_on_spot)
				p.Y += _HiddenPart() * SPAWN_DEPTH;
			return p;
		}

		public void Draw(SpriteBatch sb)
		{
			if (State == SpawnableState.NOT_BORN || State == SpawnableState.DEAD)
				return;
			DrawSpecific(sb, GetSpawnPosition(false), Color.White * (1f - _HiddenPart()));
		}

		/// <summary>
		/// The line the Spawner debug menu shows after the creature's type.
		/// </summary>
		public override string ToString()
		{
			return String.Format("{0,-13} {1} {2} in:{3:0.00} out:{4:0.00}", State, Zone, Location, SpawnTime, SpawnOutTime);
		}

		public Color GetDebugColor()
		{
			switch (State)
			{
				case SpawnableState.SPAWN_IN: return Color.Yellow;
				case SpawnableState.VISIBLE: return Color.White;
				case SpawnableState.SPAWN_OUT: return Color.Orange;
				case SpawnableState.EATING: return Color.LimeGreen;
				case SpawnableState.MISSED: return Color.Red;
				case SpawnableState.TROLL_SLAPPED: return Color.Cyan;
				default: return Color.Gray;
			}
		}

		protected void _SetStateEating()
		{
			State = SpawnableState.EATING;
			IsEating = true;
			_time_eating = 0;
		}

		protected void _SetStateMissed()
		{
			State = SpawnableState.MISSED;
			IsMissed = true;
		}

		protected void _SetStateSpawnOut()
		{
			State = SpawnableState.SPAWN_OUT;
			_time_spawn_out = 0;
		}

		/// <summary>
		/// Moves the end of the visible time to the given number of seconds from now.
		/// </summary>
		protected void _SetOnScreenDurationLeft(float seconds)
		{
			OnScreenDuration = Spawner.Get.LevelTime + seconds - SpawnTime - SpawnInDuration;
		}
	}

	/// <summary>
	/// A creature that can be given food: the bears and the trolls.
	/// </summary>
	public abstract class Eater : Spawnable
	{
	}
}
