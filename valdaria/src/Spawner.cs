using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using velralix;
using Microsoft.Xna.Framework;
using swg18Shared;
using Microsoft.Xna.Framework.Input;

namespace valdaria
{
  /// <summary>
  /// The last constructed instance becomes Get. List holds creatures in spawn order, and ListZone
  /// holds one list per zone for overlap checks.
  /// </summary>
  public class Spawner : fgManager
  {
    public List<Spawnable> List = new List<Spawnable> ();
    /// <summary>
    /// One list per zone, indexed by Zone.
    /// </summary>
    public List<Spawnable>[] ListZone = new List<Spawnable>[(int)Zone.NB_ZONES];
    public static Spawner Get = null;
    public static int SpriteWidth = 128; // in px
    public static int SpriteHeight = 192;
    private float _level_time;
    public float LevelTime { get { return _level_time; } }

    public void SetLevelTime (float lt)
    {
      _level_time = lt;
    }

    private fgDrawSprite[] _bears = new fgDrawSprite[(int)BearType.COUNT];
    private Vector2[] _bear_head_pos = new Vector2[(int)BearType.COUNT];
    public fgDrawSprite[] BearHeads = new fgDrawSprite[(int)BearHead.COUNT]; // originals + slaps
    private fgDrawSprite[] _trolls = new fgDrawSprite[(int)TrollType.COUNT];
    private fgDrawSprite[] _trolls_over = new fgDrawSprite[(int)TrollType.COUNT];
    private Vector2[] _troll_head_pos = new Vector2[(int)TrollType.COUNT];
    public fgDrawSprite[] TrollHeads = new fgDrawSprite[(int)TrollHead.COUNT]; // originals + slaps

    public fgDrawSprite GetBearSprite (int i, out Vector2 head_pos)
    {
      head_pos = _bear_head_pos [i];
      return _bears [i];
    }

    public fgDrawSprite GetTrollSprite (int i, out Vector2 head_pos)
    {
      head_pos = _troll_head_pos [i];
      return _trolls [i];
    }

    public fgDrawSprite GetTrollSpriteOver (int i)
    {
      return _trolls_over [i];
    }

    public Spawner ()
    {
      Get = this;

      fgDebug.Get.AddDebugMenu (Keys.S, "Spawner", null, DebugDraw, false);

      for (int i = 0; i < (int)Zone.NB_ZONES; ++i)
        ListZone [i] = new List<Spawnable> ();
    }

    public bool HasSlappableTrolls ()
    {
      return true;
    }

    public override void LoadContent ()
    {
      base.LoadContent ();

      var tex = fgGame.Get.Content.Load<Texture2D> ("img/characters-01");
      for (int i = 0; i < (int)BearType.COUNT; ++i) {
        var raw_anim_size_x = 160;
        var raw_anim_size_y = 140;
        _bears [i] = new fgDrawSprite (tex, new Rectangle (raw_anim_size_x * i, 80, raw_anim_size_x, raw_anim_size_y));
        // The default head offset is 0.75 * 140 = 105 px above the origin. Some frames are
        // overridden just below.
        _bear_head_pos [i] = new Vector2 (0, -(float)raw_anim_size_y * 0.75f);
      }
      _bear_head_pos [1] = new Vector2 (2, -96);
      _bear_head_pos [4] = new Vector2 (0, -92);
      _bear_head_pos [3] = new Vector2 (0, -78);
      _bear_head_pos [6] = new Vector2 (3, -100);
      _bear_head_pos [7] = new Vector2 (3, -95);
      for (int i = 0; i < (int)BearHead.COUNT; ++i) {
        int width = 80;
        BearHeads [i] = new fgDrawSprite (tex, new Rectangle (width * i, 0, width, 80));
      }

      for (int i = 0; i < (int)TrollType.COUNT; ++i) {
        int w = 160, h = 140;
        _trolls [i] = new fgDrawSprite (tex, new Rectangle (w * i, 400, w, h));
        _troll_head_pos [i] = new Vector2 (-2, -(float)h * 0.91f);
        _trolls_over [i] = new fgDrawSprite (tex, new Rectangle (w * i, 400 + h, w, h));
      }
      // The other trolls get -0.91 * 140 = -127.4. Frame 4 sits higher.
      _troll_head_pos [4].Y = -144;
      for (int i = 0; i < (int)TrollHead.COUNT; ++i) {
        int width = 100;
        TrollHeads [i] = new fgDrawSprite (tex, new Rectangle (width * i, 240, width, 240 - 100));
      }

      var tex_no = fgGame.Get.Content.Load<Texture2D> ("img/lost");
      MapSprites [0] = new fgDrawSprite (tex_no, new Rectangle (1, 1 - 2, 100, 80));
      MapSprites [1] = new fgDrawSprite (tex_no, new Rectangle (136, 1 - 2, 100, 80));
      MapSprites [2] = new fgDrawSprite (tex_no, new Rectangle (253, 0, 100, 80));
      MapSprites [3] = new fgDrawSprite (tex_no, new Rectangle (386, 1 - 2, 100, 80));
      MapSprites [4] = new fgDrawSprite (tex_no, new Rectangle (3 + 6, 119, 100, 90));
      MapSprites [5] = new fgDrawSprite (tex_no, new Rectangle (137, 120, 100, 90));
      MapSprites [6] = new fgDrawSprite (tex_no, new Rectangle (255, 122, 100, 90));
      MapSprites [7] = new fgDrawSprite (tex_no, new Rectangle (386, 121, 100, 90));
      for (int i = 0; i < (int)Zone.NB_ZONES; ++i) {
        Pots [i] = new fgDrawSprite (tex_no, new Rectangle (i * 46, 212, 46, 52));
      }

      var tex_slap = fgGame.Get.Content.Load<Texture2D> ("img/slap_count");
      SlapCount [0] = new fgDrawSprite (tex_slap, new Rectangle (0, 0, 12, 12));
      SlapCount [1] = new fgDrawSprite (tex_slap, new Rectangle (12, 0, 12, 12));
    }

    public int GetNbActiveSpawnables ()
    {
      int nb = 0;
      for (int i = 0; i < List.Count; ++i) {
        if (List [i].State != SpawnableState.DEAD)
          ++nb;
      }
      return nb;
    }

    public fgDrawSprite[] MapSprites = new fgDrawSprite[8]; // 0-3 bear, 4-7 troll
    public fgDrawSprite[] SlapCount = new fgDrawSprite[2]; // 1 / 4 - 2 / 4
    public fgDrawSprite[] Pots = new fgDrawSprite[(int)Zone.NB_ZONES];

    /// <summary>
    /// A null config keeps the current List and only resets the clock.
    /// </summary>
    public void StartGame (SpawnerConfig sc, Difficulty difficulty)
    {
      if (sc != null)
        PopulateList (sc, difficulty);
      _level_time = 0;
    }

    public override void Update (float delta_time)
    {
      base.Update (delta_time);

      // An open dialog freezes the level clock and all creatures.
      if (fgInterface.Get.IsAnyDialogOpen ())
        return;

      _level_time += delta_time;
      // Creatures receive the absolute level time and derive their own state from it.
      for (int i = 0; i < List.Count; ++i) {
        List [i].Update (delta_time, _level_time);
      }
    }

    public void DrawInLocation (SpriteBatch sb, BearPos bp)
    {
      for (int i = 0; i < List.Count; ++i) {
        var it = List [i];
        if (it.Location == bp.Location && it.Zone == bp.Zone) {
          it.Draw (sb);
        }
      }
    }

    public void DebugDraw ()
    {
      var v = fgDebug.DebugMenuDrawPosition;
      for (int i = 0; i < List.Count; ++i) {
        var it = List [i];
        // Shows entries from 1 s before spawn until 1 s after the full in/on-screen/out span.
        // Hidden entries still take a row, so each index keeps a fixed row.
        if (_level_time > it.SpawnTime - 1 && _level_time < it.SpawnTime + it.SpawnInDuration + it.SpawnOutDuration + it.OnScreenDuration + 1) {
          fgDebug.Get.DrawText (v, i + "." + it.ToString (), Color.Black);
          fgDebug.Get.DrawText (v - new Vector2 (1, 1), i + "." + it.ToString (), it.GetDebugColor ());
        }
        v.Y += 11;
        if (v.Y > 709) {
          v.Y = fgDebug.DebugMenuDrawPosition.Y;
        }
      }
    }

    public void Clear ()
    {
      List.Clear ();
      for (int i = 0; i < (int)Zone.NB_ZONES; ++i)
        ListZone [i].Clear ();
    }

    /// <summary>
    /// Retries the whole plan until every creature finds a free slot. If no placement ever
    /// succeeds, this never returns.
    /// </summary>
    public void PopulateList (SpawnerConfig sc, Difficulty difficulty)
    {
      while (true) {
        Clear ();

        bool restart = false;
        SpawnerConfigState last_state = null;

        // see in how many parts we are going to split (roughly the number of Spawnable we are creating)
        int parts = _EstimateAnimalsSpawnedInPeriod (sc.Begin, sc.End, difficulty);
        // since parts is roughly nb spawnable, we can now generate all spawn times in [0;LevelLength]
        float[] spawn_times = new float[parts];
        {
          float temptotal = 0f;
          for (int i = 0; i < spawn_times.Length; ++i) {
            // The config is interpolated at the unscaled running time, before rescaling.
            var lc = SpawnerConfigState.Interpolate (temptotal / Globals.LevelLength, sc.Begin, sc.End);
            // determine time of next spawn
            float time_next_spawn = lc.GenSpawnTime ();
            spawn_times [i] = temptotal + time_next_spawn;
            temptotal += time_next_spawn;
          }
        }
        // then we rounded back to [0;LevelLength] (more or less)
        float coef = (Globals.LevelLength - 1) / spawn_times [spawn_times.Length - 1];
        for (int i = 0; i < spawn_times.Length; ++i) {
          spawn_times [i] *= coef;
        }

        // then we split the level in thirds and see how many animals are spawned in each 3rd
        float third = Globals.LevelLength / 3f;
        for (int i = 0; i < 3; ++i) {
          float ts = i * third;
          float te = ts + third;
          // middle time
          float om = (te + ts) * 0.5f;
          // we interpolate config to get a "mean" config for this period
          var lcs = SpawnerConfigState.Interpolate (ts / Globals.LevelLength, sc.Begin, sc.End);
          var lce = SpawnerConfigState.Interpolate (te / Globals.LevelLength, sc.Begin, sc.End);
          // Uses the whole-level estimate for this third's end configs, divided by 3.
          int estimate_nb = (_EstimateAnimalsSpawnedInPeriod (lcs, lce, difficulty) / 3);
          // just to make sure the first algorithm have more precision and that we won't end with too few animal
          if (i == 2) {
            // The last third takes every remaining spawn time, so the earlier estimates only shape
            // the first two thirds.
            estimate_nb = spawn_times.Length - List.Count;
          }
          // we interpolate the config only with the time, so we get exact amount for this spawn time
          last_state = SpawnerConfigState.Interpolate (om / Globals.LevelLength, sc.Begin, sc.End);

          // we get the amount of animals to spawn for this period based on estimation, the frequencies and the bear/ratio
          int nb_troll = (int)(estimate_nb * last_state.BearTrollRatio + 0.5f);
          int nb_animals_remaining = estimate_nb - nb_troll;

          // compute the frequency % of each type of animal (one table since values will update, we work on the desired count)
          float[] recap_frequencies = new float[(int)BearType.COUNT + (int)TrollType.COUNT];
          for (int b = 0; b < (int)BearType.COUNT; ++b) {
            recap_frequencies [b] = nb_animals_remaining * last_state.BearTypeFrequency [b];
          }
          for (int t = 0; t < (int)TrollType.COUNT; ++t) {
            recap_frequencies [t + (int)BearType.COUNT] = nb_troll * last_state.TrollTypeFrequency [t];
          }
          int[] recap_count = new int[recap_frequencies.Length];

          // distribute proportionally the number of each animals according to their types frequencies (e.g. 50% of bears, 50% of trolls, 50% montreal, 50% cops => 4*50% animals, etc.)
          for (int j = 0; j < nb_animals_remaining; ++j) {
            // getting an id of the max of a table is very trivial
            int id = _FindIdOfBiggestNumber (recap_frequencies, 0, (int)BearType.COUNT - 1);
            // and insert it in the result
            recap_frequencies [id]--;
            recap_count [id]++;
          }
          // same for trolls
          for (int j = 0; j < nb_troll; ++j) {
            int id = _FindIdOfBiggestNumber (recap_frequencies, (int)BearType.COUNT, recap_frequencies.Length - 1);
            recap_frequencies [id]--;
            recap_count [id]++;
          }

          // now we have an array of type of animals (that is recap_count) that display for each of their types the exact amount of animal of that type we need to spawn for this period
          // e.g. recap_count = [0, 2, 0, 0, 0, 1, 0, 0, 0, 0, 2, 0][...] means we have 2 Bears type=1 + 1 Bear type=5 + 2 Trolls type=2

          // spawning all selected animals
          while (estimate_nb > 0) {
            // create object
            Spawnable creature = null;
            // recap_count sums to estimate_nb, so walking it with r draws a type with probability
            // proportional to its remaining count, without replacement.
            int r = fgMath.RangeRand (0, estimate_nb - 1); // determine type of animal
            // The decrement comes after drawing r, so the range always matches the remaining
            // total.
            estimate_nb--; // yeah whatever
            for (int j = 0; j < recap_count.Length; ++j) {
              if (r < recap_count [j]) {
                recap_count [j]--;
                if (j < (int)BearType.COUNT) {
                  Bear bear = new Bear ();
                  bear.SetType ((BearType)j);
                  creature = bear;
                } else {
                  Troll troll = new Troll ();
                  troll.SetType ((TrollType)(j - (int)BearType.COUNT));
                  creature = troll;
                }
                break;
              } else {
                r -= recap_count [j];
              }
            }

            // creating an empty place on the map (and during his lifetime too)
            bool is_loc_empty;
            // 50 random zone and location tries are allowed before the whole plan is rebuilt with
            // fresh times.
            int pass = 50;
            do {
              creature.Zone = (Zone)fgMath.RangeRand (0, (int)Zone.NB_ZONES - 1);
              creature.Location = fgMath.RangeRand (0, Spawnable.LOCATIONS_PER_ZONE - 1);
              is_loc_empty = true;
              List<Spawnable> list_to_check = ListZone [(int)creature.Zone];
              // Only the newest occupant of the location is checked. This relies on each zone list
              // being in spawn-time order.
              for (int j = list_to_check.Count - 1; j >= 0; --j) {
                if (list_to_check [j].Location == creature.Location) {
                  // SpawnOutDuration is excluded, so a newcomer may arrive while the previous
                  // occupant spawns out.
                  float cur_end = list_to_check [j].SpawnTime + list_to_check [j].SpawnInDuration + list_to_check [j].OnScreenDuration;
                  // Creatures are appended in time order, so index List.Count is this creature's
                  // time.
                  float new_begin = spawn_times [List.Count];
                  if (cur_end > new_begin) {
                    // existing animal will be found on screen when our new guy arrives; not adding on this zone
                    is_loc_empty = false;
                  }
                  break;
                }
              }
              pass--;
              if (pass <= 0 && !is_loc_empty) {
                // too bad we need to recalc the whole spawn list
                restart = true;
                break;
              }
            } while (!is_loc_empty);
            // Breaks out of the placement loop and the thirds loop; the outer loop then restarts.
            if (restart)
              break;
            creature.SpawnTime = spawn_times [List.Count];
            List.Add (creature);
            ListZone [(int)creature.Zone].Add (creature);
          }

          if (restart)
            break;
        }

        if (restart)
          continue;

        // create lost bears spawn (don't need to go trough the check of free ZONE, don't taking any LOCATION)
        for (int i = 0; i < List.Count; ++i) {
          var b = List [i] as Bear;
          if (b != null && (b.Type == BearType.LOST_BEAR || b.Type == BearType.LOST_BEAR_STARVING)) {
            var initial_zone = b.Zone;
            ListZone [(int)initial_zone].Remove (b);
            var new_zone = initial_zone;
            while (new_zone == initial_zone)
              new_zone = (Zone)fgMath.RangeRand (0, (int)Zone.NB_ZONES - 1);
            b.LostBearZone = new_zone;
            int sortable_id = 0;
            // Inserts after equal spawn times, which keeps the zone list sorted.
            for (; sortable_id < ListZone [(int)new_zone].Count; ++sortable_id) {
              if (b.SpawnTime < ListZone [(int)new_zone] [sortable_id].SpawnTime)
                break;
            }
            ListZone [(int)new_zone].Insert (sortable_id, b);
          }
        }

        return;
      }
    }

    // might be useful in any game to get a [mean] of how many animals will be populated over an entire level
    int _EstimateAnimalsSpawnedInPeriod (SpawnerConfigState begin, SpawnerConfigState end, Difficulty dif)
    {
      // NORMAL uses the normal periods; any other difficulty uses the Hard ones.
      float b_amin = dif == Difficulty.NORMAL ? begin.SpawnPeriodMin : begin.SpawnPeriodMinHard;
      float e_amin = dif == Difficulty.NORMAL ? end.SpawnPeriodMin : end.SpawnPeriodMinHard;
      float b_amax = dif == Difficulty.NORMAL ? begin.SpawnPeriodMax : begin.SpawnPeriodMaxHard;
      float e_amax = dif == Difficulty.NORMAL ? end.SpawnPeriodMax : end.SpawnPeriodMaxHard;
      // Count = length / mean period, rounded. For example, 120 s with min 2 and max 4 gives 40,
      // and averaged with an end count of 20 this gives 30.
      int nb_start = (int)(Globals.LevelLength / ((b_amin + b_amax) * 0.5f) + 0.5f);
      int nb_end = (int)(Globals.LevelLength / ((e_amin + e_amax) * 0.5f) + 0.5f);
      return (nb_start + nb_end) / 2;
    }

    // simple function to find the such place of the biggest number in array; can be run in a range of array if necessary
    int _FindIdOfBiggestNumber (float[] array, int id_start, int id_end)
    {
      int id = -1;
      for (int i = id_start; i <= id_end; ++i) {
        if (id == -1 || array [i] > array [id])
          id = i;
      }
      return id;
    }
  }
}
