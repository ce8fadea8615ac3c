/*
 * Models a bear target that reacts to pills, slaps and holds, and picks which body and head
 * sprites to draw for each kind of bear. The feed, slap and hold methods act only while the
 * inherited State is SPAWN_IN or VISIBLE. They move the bear into its eating, missed or spawn-out
 * state through inherited helpers and report each result to GMGame's score. SetType fixes per-type
 * timings that HeadSprite later compares with level time. A skeleton bear is fed in two steps:
 * FeedIfPositive arms the hold, then repeated HoldFeed calls add time until it eats, and
 * DrawSpecific shows that progress.
 */
using System;

using Microsoft.Xna.Framework;
using velralix;
using swg18Shared;

namespace valdaria
{
    public class Bear : Eater
    {
        /// <summary>
        /// Counts accepted positive feeds for the starving types: the first feed only sets it to 1
        /// and the second feed makes the bear eat. HeadSprite reads it to choose between the
        /// starving and normal heads.
        /// </summary>
        private int             _nb_feed = 0;
        private BearType        _type=BearType.NORMAL;

        public Zone             LostBearZone;
        /// <summary>
        /// Seconds of hold built up by HoldFeed; DrawSpecific turns it into a fraction of
        /// _total_hold_time.
        /// </summary>
        private float _cur_hold_time=0;
        private float _total_hold_time = 0.3f;
        /// <summary>
        /// Set by a positive feed on a skeleton bear and cleared only by UnactivateHold; while it
        /// is set, LockedInVisibleState reports true.
        /// </summary>
        private bool _hold_activated = false;

        #region -> Properties
        /// <summary>
        /// Lost, baby, skeleton, turning-head and lost-starving bears return false; every other
        /// type returns true.
        /// </summary>
        public override bool IsInDemo
        {
            get
            {
                switch (Type)
                {
                    case BearType.LOST_BEAR:
                        return false;
                    case BearType.BABY:
                        return false;
                    case BearType.SKELETON:
                        return false;
                    case BearType.TURNING_HEAD:
                        return false;
                    case BearType.LOST_BEAR_STARVING:
                        return false;
                }
                return true;
            }
        }
        public BearType Type { get { return _type; } }

        /// <summary>
        /// Splits the time since spawn into ticks of 0.8333333 s and is true on even ticks, so the
        /// head alternates and starts turned. For example, t=1.0 gives tick 1 (false) and t=1.7
        /// gives tick 2 (true). Any other type is always false.
        /// </summary>
        public bool TurningHeadStatus
        {
            get
            {
                if (Type == BearType.TURNING_HEAD)
                {
                    float t = Spawner.Get.LevelTime - SpawnTime;
                    int tick = (int)(t / 0.8333333f);
                    if (tick % 2 == 0)
                        return true;
                    else
                        return false;
                }
                else
                    return false;
            }
        }
        #endregion

        #region -> Constructors
        public Bear()
            : base()
        {
        }
        /// <summary>
        /// Unlike the parameterless constructor, this one applies SetType, so the per-type
        /// durations take effect.
        /// </summary>
        public Bear(BearType bt)
        {
            SetType(bt);
        }
        #endregion

        public void UnactivateHold()
        {
            _hold_activated = false;
        }
        public override bool LockedInVisibleState()
        {
            return _hold_activated;
        }
        /// <summary>
        /// The pill kind must match before the state is checked: baby bears accept only mini pills
        /// and all others only full pills. A true result means the feed counted, even when the bear
        /// does not eat yet (first starving feed, skeleton hold start).
        /// </summary>
        public override bool FeedIfPositive(bool mini_pill)
        {
            if (mini_pill != (Type == BearType.BABY))
                return false;

            if (State == SpawnableState.SPAWN_IN || State == SpawnableState.VISIBLE)
            {
                if (Type == BearType.STARVING || Type == BearType.LOST_BEAR_STARVING)
                {
                    // The first feed only marks the bear and scores it as a first-time starving
                    // feed. The second feed makes it eat.
                    if(_nb_feed==0)
                    {
                        _nb_feed = 1;
                        GMGame.Get.Score.StarvingBearFirstTime(this);
                    }
                    else
                    {
                        _SetStateEating();
                        GMGame.Get.Score.IncBearFed(this);
                    }
                    return true;
                }
                else if (Type == BearType.TURNING_HEAD && TurningHeadStatus)
                {
                    // A turning-head bear that is currently turned refuses the pill; FeedIfNeutral
                    // returns true for this same case.
                    return false;
                }
                else if (Type == BearType.SKELETON)
                {
                    // A skeleton bear does not eat here; HoldFeed finishes the feed once enough
                    // hold time has built up.
                    _hold_activated = true;
                }
                else
                {
                    _SetStateEating();

                    GMGame.Get.Score.IncBearFed(this);
                }
                return true;

                
            }
            return false;
        }

        /// <summary>
        /// Changes no state and records no score. It is true for a mini pill on a non-baby bear, a
        /// full pill on a baby bear, or a turned turning-head bear. A full pill on a baby is also
        /// handled by FeedIfNegative.
        /// </summary>
        public override bool FeedIfNeutral(bool mini_pill)
        {
            if (State == SpawnableState.SPAWN_IN || State == SpawnableState.VISIBLE)
            {
                if (Type != BearType.BABY)
                {
                    if (mini_pill)
                    {
                        return true;
                    }
                }
                if (Type == BearType.BABY && !mini_pill)
                    return true;
                if (Type == BearType.TURNING_HEAD && TurningHeadStatus)
                    return true;
            }
            return false;
        }

        public override void Missed()
        {
            _SetStateMissed();

            GMGame.Get.Score.IncBearsMissed(this);
        }

        /// <summary>
        /// The only negative case is a full pill on a baby bear. The bear is marked and scored as
        /// missed, then sent to spawn-out.
        /// </summary>
        public override bool FeedIfNegative(bool mini_pill)
        {
            if (State == SpawnableState.SPAWN_IN || State == SpawnableState.VISIBLE)
            {
                if (!mini_pill && Type == BearType.BABY)
                {
                    Missed();

                    _SetStateSpawnOut();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Each bear can be slapped once: a second slap returns false while SlappedHead stays set.
        /// The sound is placed at the spawn position's X.
        /// </summary>
        public override bool SlapIfNegative()
        {
            if (State == SpawnableState.SPAWN_IN || State == SpawnableState.VISIBLE)
            {
                if (SlappedHead)
                    return false;
                GMGame.Get.PlaySlapSound(0, (int)GetSpawnPosition(true).X);
                SlappedHead = true;
                _time_in_slapped_head_not_state = 0;
                GMGame.Get.Score.BearSlapped(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds each frame's delta while an armed skeleton bear is held. For example, with 0.08 s
        /// frames the total is 0.24 after three calls and 0.32 after four, so the bear eats on the
        /// fourth. It returns true on every armed call, including those before the bear eats.
        /// </summary>
        public override bool HoldFeed(float delta_time)
        {
            if (State == SpawnableState.SPAWN_IN || State == SpawnableState.VISIBLE)
            {
                if (Type == BearType.SKELETON && _hold_activated)
                {
                    _cur_hold_time += delta_time;
                    if (_cur_hold_time > _total_hold_time)
                    {
                        _SetStateEating();

                        GMGame.Get.Score.IncBearFed(this);
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only starving, speedy and turning-head bears change durations here; the other types keep
        /// the inherited ones. Speedy bears also shorten spawn-in and spawn-out and take their
        /// on-screen time from a table indexed by the current game difficulty.
        /// </summary>
        public void SetType(BearType bt)
        {
            _type = bt;

            if (_type == BearType.STARVING)
            {
                OnScreenDuration = 4.125f;
                return;
            }
            if (_type == BearType.SPEEDY)
            {
                SpawnInDuration =
                    SpawnOutDuration = 0.075f;
                OnScreenDuration = Globals.SPEEDY_BEAR_ON_SCREEN_TIME[(int)(Game1.Get.Save.CurGame.Difficulty)];
                return;
            }
            if (_type == BearType.TURNING_HEAD)
            {
                OnScreenDuration = 5;
                return;
            }
        }

        /// <summary>
        /// Picks the head by priority: eating animation first, then missed, then slapped, then the
        /// type's default.
        /// </summary>
        public BearHead HeadSprite
        {
            get
            {
                bool missed = IsMissed;

                // Counts the bear as missed 0.2 s before its on-screen time ends. For example, a
                // starving bear spawned at 10 with 0.075 s spawn-in shows the missed head from
                // 14.0.
                if (!missed && Spawner.Get.LevelTime >= SpawnTime + SpawnInDuration + OnScreenDuration - 0.2f)
                {
                    missed = true;
                }

                if (IsEating)
                {
                    // Rounds eating time to the nearest frame, then moves one step every 6 frames
                    // through the cycle EAT2, EAT1, EAT2, EAT3. For example, 7 frames gives tick
                    // 1, which is EAT1.
                    int tick = (int)((_time_eating + fgGame.FrameTime*0.5f) / fgGame.FrameTime);
                    tick /= 6;

                    int step = tick % 4;
                    switch (step)
                    {
                        case 0:
                        case 2:
                            if (Type != BearType.SPEEDY)
                                return BearHead.EAT2;
                            else
                                return BearHead.EAT2_SPEEDY;
                        case 1:
                            if (Type != BearType.SPEEDY)
                                return BearHead.EAT1;
                            else
                                return BearHead.EAT1_SPEEDY;
                        case 3:
                            if (Type != BearType.SPEEDY)
                                return BearHead.EAT3;
                            else
                                return BearHead.EAT3_SPEEDY;
                    }
                }

                // Baby and skeleton bears have no missed head. A missed baby falls through to the
                // type switch and gets NONE, and a missed skeleton gets its starving or normal
                // head.
                if (missed)
                {
                    if (Type != BearType.BABY && Type != BearType.SKELETON)
                    {
                        if (Type != BearType.SPEEDY)
                            return BearHead.MISSED;
                        else
                            return BearHead.MISSED_SPEEDY;
                    }
                }
                else if (SlappedHead && Type!=BearType.SKELETON)
                {
                    // Speedy bears have their own slapped head. Turning-head bears that are
                    // currently turned show TURNING, and all other bears show SLAPPED.
                    if(Type==BearType.SPEEDY)
                    {
                        return BearHead.SLAPPED_SPEEDY;
                    }
                    else if (!TurningHeadStatus)
                        return BearHead.SLAPPED;

                    return BearHead.TURNING;
                }

                // Baby bears are not listed, so they get no head unless eating or slapped.
                switch (Type)
                {
                    case BearType.NORMAL: 
                        return BearHead.NORMAL;
                    case BearType.STARVING:
                    case BearType.SKELETON:
                        if(_nb_feed==0)
                            return BearHead.STARVING;
                        return BearHead.NORMAL;
                    case BearType.SPEEDY:
                        return BearHead.SPEEDY;
                    case BearType.TURNING_HEAD:
                        if(!TurningHeadStatus)
                            return BearHead.NORMAL;
                        return BearHead.TURNING;
                    case BearType.LOST_BEAR:
                        return BearHead.LOST;
                    case BearType.LOST_BEAR_STARVING:
                        if (_nb_feed == 0)
                            return BearHead.LOST_STARVING;
                        return BearHead.NORMAL;
                }
                return BearHead.NONE;
            }
        }

        /// <summary>
        /// Each body is drawn with its bottom edge at p.
        /// </summary>
        public override void DrawSpecific(Microsoft.Xna.Framework.Graphics.SpriteBatch sb, Microsoft.Xna.Framework.Vector2 p, Microsoft.Xna.Framework.Color c)
        {
            Microsoft.Xna.Framework.Vector2 head_offset = new Microsoft.Xna.Framework.Vector2();
            if (Type == BearType.SKELETON)
            {
                // Hold progress from 0 to 1 splits the body: the top h rows come from the skeleton
                // sprite and the rest from the starving sprite. For example, a 100-row sprite at
                // 0.4 progress gives h=60, so 60 skeleton rows sit above 40 starving rows.
                float tp = MathHelper.Min(_cur_hold_time / _total_hold_time, 1);

                fgDrawSprite ds = Spawner.Get.GetBearSprite((int)(Type), out head_offset);
                // Reuses head_offset, so the starving sprite's offset is the one used to place the
                // head.
                fgDrawSprite dsn = Spawner.Get.GetBearSprite((int)(BearType.STARVING), out head_offset);

                int h = (int)(ds.SourceUV.Height * (1-tp));
                sb.Draw(ds.GetTexture(),
                    p + new Microsoft.Xna.Framework.Vector2(-ds.Width * 0.5f, -ds.Height),
                    new Microsoft.Xna.Framework.Rectangle(ds.SourceUV.Left, ds.SourceUV.Top, ds.SourceUV.Width, h),
                    c);
                sb.Draw(dsn.GetTexture(),
                    p + new Microsoft.Xna.Framework.Vector2(-dsn.Width * 0.5f, -dsn.Height + h),
                    new Microsoft.Xna.Framework.Rectangle(dsn.SourceUV.Left, dsn.SourceUV.Top + h, dsn.SourceUV.Width, dsn.SourceUV.Height - h),
                    c);

                BearHead head = HeadSprite;
                if (head != BearHead.NONE)
                {
                    fgDrawSprite dsh = Spawner.Get.BearHeads[(int)(head)];
                    // Draws only the part of the head below the split row; head_top_row is the
                    // head's top row in the body's rows, so the crop starts at head row
                    // h-head_top_row, or at its top.
                    int head_top_y = (int)(p.Y + head_offset.Y - dsh.Height * 0.5f);
                    int body_top_y = (int)(p.Y - ds.Height);
                    int head_top_row = head_top_y - body_top_y;
                    int crop = Math.Max(h - head_top_row, 0);
                    // Skips the head when the crop covers all of its rows.
                    if (dsh.SourceUV.Height - crop > 0)
                    {
                        sb.Draw(dsh.GetTexture(),
                            p + head_offset + new Microsoft.Xna.Framework.Vector2(-dsh.Width * 0.5f, -dsh.Height * 0.5f + crop),
                            new Microsoft.Xna.Framework.Rectangle(dsh.SourceUV.Left, dsh.SourceUV.Top + crop, dsh.SourceUV.Width, dsh.SourceUV.Height - crop),
                            c);
                    }
                }
            }
            else
            {
                fgDrawSprite ds = Spawner.Get.GetBearSprite((int)Type, out head_offset);
                ds.DrawCenteredRotated(sb, p - new Vector2(0, ds.Height * 0.5f), 0.0f, c);

                int zid, offy;
                // Lost bears add their zone's map sprite over the body. Starving lost bears use
                // the second block of NB_ZONES entries and place it 20 px down instead of 15.
                if (Type == BearType.LOST_BEAR || Type==BearType.LOST_BEAR_STARVING)
                {
                    zid = (int)LostBearZone;
                    offy = 15;
                    if (Type == BearType.LOST_BEAR_STARVING)
                    {
                        zid += (int)Zone.NB_ZONES;
                        offy = 20;
                    }
                    Spawner.Get.MapSprites[zid].DrawCenteredRotated(sb, p - new Vector2(0, (ds.Height * 0.5f - offy)), 0.0f, c);
                }

                BearHead head = HeadSprite;
                if (head != BearHead.NONE)
                {
                    fgDrawSprite dsh = Spawner.Get.BearHeads[(int)(head)];
                    // Baby heads are drawn at 0.78 scale.
                    if(Type==BearType.BABY)
                        dsh.DrawCenteredRotatedScaled(sb, p + head_offset, 0.0f, c, 0.78f);
                    else
                        dsh.DrawCenteredRotated(sb, p + head_offset, 0.0f, c);
                }
            }
        }

        public override string ToString()
        {
            // Left-aligns the type name in 8 characters before appending the base text.
            return System.String.Format("Bear :{0,-8}", Type.ToString()) + " : " + base.ToString();
        }

        public override string Name
        {
            get
            {
                // Indexed by the numeric BearType value, so this order must follow the enum. The
                // chosen entry is passed to fgGame's GetString as a key.
                string[] names =
                {
                    "Bear",
                    "StarvingBear",
                    "SkeletonBear",
                    "BabyBear",
                    "SpeedyBear",
                    "StubbornBear",
                    "LostBear",
                    "StarvingLostBear"            
                };

                return fgGame.Get.GetString(names[(int)Type]);
                
            }
        }
    }
}
