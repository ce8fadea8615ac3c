/*
 * Handles a troll's reactions in the game. Feeding a troll that is spawning in or visible counts
 * it as fed and starts eating. Slapping an angry, disguise or normal troll finishes it at once.
 * Armored and king trolls count slaps in _nb_slapped, and each partial slap extends their time
 * until the count reaches Globals.SLAPS. At that point _SetStateSlapped moves them into the
 * slapped state and resets their leave time. HeadSprite and DrawSpecific read SlappedHead and
 * _nb_slapped to layer the body, overlay, head and slap pips.
 */
using System;

using velralix;
using swg18Shared;

namespace valdaria
{
    /// <summary>
    /// A troll that should be slapped, not fed; armored and king trolls need several slaps, each of
    /// which adds on-screen time.
    /// </summary>
    public class Troll : Eater
    {
        /// <summary>
        /// The parameterless constructor does not call SetType, so a troll built that way is angry
        /// but keeps the inherited OnScreenDuration rather than the angry value.
        /// </summary>
        private TrollType   _type = TrollType.ANGRY;
        /// <summary>
        /// Raised only by SlapIfPositive for multi-slap types and read by DrawSpecific to fill the
        /// pips.
        /// </summary>
        private int         _nb_slapped=0;

        #region -> Properties
        /// <summary>
        /// Only armored and king trolls are left out of the demo; every other type, including
        /// disguise and normal, reports true.
        /// </summary>
        public override bool IsInDemo
        {
            get
            {
                switch (Type)
                {
                    case TrollType.ANGRY_ARMORED: 
                        return false;
                    case TrollType.KING:
                        return false;
                }
                return true;
            }
        }
        public TrollType Type { get { return _type; } }
       
        #endregion

        #region -> Constructors
        public Troll()
            : base()
        {
        }
        public Troll(TrollType tt)
        {
            SetType(tt);
        }
        #endregion

        /// <summary>
        /// Multi-slap trolls get 1.5 s per required slap, so 3 slaps give 4.5 s; angry trolls get
        /// 1.5/1.2 = 1.25 s; disguise and normal keep the inherited duration.
        /// </summary>
        public void    SetType(TrollType tt)
        {
            _type = tt;
            if(tt==TrollType.KING)
                OnScreenDuration = 1.5f*Globals.SLAPS(tt);
            else if (tt == TrollType.ANGRY_ARMORED)
                OnScreenDuration = 1.5f * Globals.SLAPS(tt);
            else if (tt == TrollType.ANGRY)
                OnScreenDuration = 1.5f/1.2f;
        }

        /// <summary>
        /// Any pill size and any troll type count as a fed troll here, since mini_pill is not read;
        /// outside spawn-in or visible it returns false so the caller can treat the feed as
        /// unhandled.
        /// </summary>
        public override bool FeedIfNegative(bool mini_pill)
        {
            if (State == SpawnableState.SPAWN_IN || State == SpawnableState.VISIBLE)
            {
                GMGame.Get.PlaySound("troll", this, 1.0f);

                GMGame.Get.Score.IncTrollsFed(this);

                _SetStateEating();
                
                return true;
            }
            return false;
        }

        protected void _SetStateSlapped()
        {
            State = SpawnableState.TROLL_SLAPPED;
            IsSlapped = true;
            SlappedHead = true;

            // Disguise and normal have no case and keep slap sound 0, the same as angry.
            int slap_type = 0;
            switch (Type)
            {
                case TrollType.ANGRY:
                    slap_type = 0;
                    break;
                case TrollType.ANGRY_ARMORED:
                    slap_type = 1;
                    break;
                case TrollType.KING:
                    slap_type = 2;
                    break;
            }
            // The sound is placed by the troll's spawn X position.
            GMGame.Get.PlaySlapSound(slap_type, (int)GetSpawnPosition(true).X);
            // Sets the on-screen duration so the troll leaves SlapDuration seconds from now, since
            // the end time is counted from SpawnTime plus SpawnInDuration.
            OnScreenDuration = Spawner.Get.LevelTime + SlapDuration - SpawnTime - SpawnInDuration;
        }

        /// <summary>
        /// The score is counted before the state change, so the score sees the troll before it
        /// enters TROLL_SLAPPED.
        /// </summary>
        public void Slapped()
        {
            GMGame.Get.Score.IncTrollsSlapped(this);
            _SetStateSlapped();
        }

        public bool IsSlappable()
        {
            return true;
        }

        /// <summary>
        /// Returns true for every slap taken while spawning in or visible, including partial slaps
        /// on armored and king trolls, and false otherwise.
        /// </summary>
        public override bool SlapIfPositive()
        {
            if (State == SpawnableState.SPAWN_IN || State == SpawnableState.VISIBLE)
            {
                if (Type == TrollType.ANGRY_ARMORED)
                {
                    ++_nb_slapped;
                    // Only reaching exactly the slap count finishes the troll; the spawn-state
                    // check keeps later slaps from raising the count further.
                    if (_nb_slapped == Globals.SLAPS(Type))
                    {
                        Slapped();
                    }
                    else
                    {
                        SlappedHead = true;
                        _time_in_slapped_head_not_state = 0;
                        // Restarts the timer at 1.5 s for each slap still needed, so with 3 slaps
                        // and 1 done, 3 s remain.
                        _SetOnScreenDurationLeft(1.5f*(Globals.SLAPS(Type)-_nb_slapped));
                        // Partial slaps play sound 0, and the type-specific slap sound plays only
                        // on the finishing slap through _SetStateSlapped.
                        GMGame.Get.PlaySlapSound(0, (int)GetSpawnPosition(true).X);
                    }
                }
                else if (Type == TrollType.KING)
                {
                    // Same counting as the armored branch, keyed to the king's slap count.
                    ++_nb_slapped;
                    if (_nb_slapped == Globals.SLAPS(Type))
                    {
                        Slapped();
                    }
                    else
                    {
                        SlappedHead = true;
                        _time_in_slapped_head_not_state = 0;
                        _SetOnScreenDurationLeft(1.5f*(Globals.SLAPS(Type)-_nb_slapped));
                        GMGame.Get.PlaySlapSound(0, (int)GetSpawnPosition(true).X);
                    }
                }
                else
                {
                    // Angry, disguise and normal trolls finish on their first slap.
                    Slapped();
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Fires the score's not-slapped counter and the move sound; IsSlappable always returns
        /// true, so the count always happens.
        /// </summary>
        public override void Missed()
        {
            if (IsSlappable())
            {
                GMGame.Get.Score.IncTrollsNotSlapped(Type);
            }

            GMGame.Get.PlayMoveSound(false, (int)GetSpawnPosition(true).X);
        }

        /// <summary>
        /// Each listed type has a plain and a slapped head chosen by SlappedHead; any other value
        /// gives NONE, which DrawSpecific skips.
        /// </summary>
        public TrollHead HeadSprite
        {
            get
            {
                switch (Type)
                {
                    case TrollType.ANGRY:
                        if (!SlappedHead)
                            return TrollHead.ANGRY;
                        else
                            return TrollHead.SLAP_ANGRY;
                    case TrollType.ANGRY_ARMORED:
                        if (!SlappedHead)
                            return TrollHead.ANGRY_ARMORED;
                        else
                            return TrollHead.SLAP_ANGRY_ARMORED;
                    case TrollType.DISGUISE:
                        if (!SlappedHead)
                            return TrollHead.DISGUISE;
                        else
                            return TrollHead.SLAP_DISGUISE;
                    case TrollType.KING:
                        if (!SlappedHead)
                            return TrollHead.KING;
                        else
                            return TrollHead.SLAP_KING;
                    case TrollType.NORMAL:
                        if (!SlappedHead)
                            return TrollHead.NORMAL;
                        else
                            return TrollHead.SLAP_NORMAL;
                }
                return TrollHead.NONE;
            }
        }

        public override void DrawSpecific(Microsoft.Xna.Framework.Graphics.SpriteBatch sb, Microsoft.Xna.Framework.Vector2 p, Microsoft.Xna.Framework.Color c)
        {
            Microsoft.Xna.Framework.Vector2 head_offset = Microsoft.Xna.Framework.Vector2.Zero;
            // The body is drawn centered half its height above p, so its bottom edge sits at p.
            fgDrawSprite ds = Spawner.Get.GetTrollSprite((int)Type, out head_offset);
            ds.DrawCenteredRotated(sb, p - new Microsoft.Xna.Framework.Vector2(0, ds.Height * 0.5f), 0.0f, c);

            // The overlay is drawn after the head for an unslapped troll and before it for a
            // slapped one; a slapped troll whose head is NONE gets no overlay.
            fgDrawSprite dso = Spawner.Get.GetTrollSpriteOver((int)Type);
            TrollHead head = HeadSprite;
            if (head != TrollHead.NONE)
            {
                if(SlappedHead)
                {
                    // A slapped head is moved 20 px to the side and drawn above the overlay; an
                    // unslapped head is drawn under it.
                    head_offset += new Microsoft.Xna.Framework.Vector2(20, 0);
                    dso.DrawCenteredRotated(sb, p - new Microsoft.Xna.Framework.Vector2(0, ds.Height * 0.5f), 0.0f, c);
                }
                fgDrawSprite dsh = Spawner.Get.TrollHeads[(int)(head)];
                dsh.DrawCenteredRotated(sb, p + head_offset, 0.0f, c);
            }
            if (!SlappedHead)
            {
                dso.DrawCenteredRotated(sb, p - new Microsoft.Xna.Framework.Vector2(0, ds.Height * 0.5f), 0.0f, c);
            }

            int slapped_nb = _nb_slapped;
            int slap_count = Globals.SLAPS(Type);

            // Slap pips show only while a multi-slap troll is partly slapped; they are 12 px apart
            // and centered on the spawn X, filled for slaps done.
            if (slapped_nb != 0 && slapped_nb != slap_count)
            {
                // The pip row sits 33 px below the head's top edge; its X is replaced on the next
                // line, so the 20 px slapped shift does not move the pips.
                Microsoft.Xna.Framework.Vector2 dsc = p + head_offset + new Microsoft.Xna.Framework.Vector2(0, 33 - Spawner.Get.TrollHeads[(int)(head)].Height * 0.5f);
                // Integer division, so with 3 slaps the row starts 18 px left of spawn X and pips
                // land at -18, -6 and +6.
                dsc.X = GetSpawnPosition(true).X - (slap_count * 12) / 2;
                for (int i = 0; i < slap_count; ++i)
                {
                    int index = 0;
                    // Pip 1 marks a slap already taken and pip 0 one still needed; with 2 of 3
                    // done, the first two are filled.
                    if (i < slapped_nb)
                        index = 1;
                    Spawner.Get.SlapCount[index].DrawCentered(sb, dsc);

                    dsc.X += 12;
                }
            }
        }

        public override string ToString()
        {
            // The type name is left-aligned and padded to 8 characters so log lines line up.
            return System.String.Format("Troll:{0,-8}",Type.ToString()) + " : " + base.ToString();
        }

        public override string Name
        {
            get
            {
                // Indexed by the TrollType value, so this order must match the enum.
                string[] names = 
                 {
                        "AggressiveTroll",
                        "Troll",
                        "ArmoredAggressiveTroll",
                        "TrickyTroll",
                        "KingTroll"
                 };

                // The lookup key comes from the array, and GetString supplies the displayed name.
                return fgGame.Get.GetString(names[(int)Type]);
                
            }
        }
    }
}
