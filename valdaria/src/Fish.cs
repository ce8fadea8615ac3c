/*
 * Animates a fish that leaps from one spot in the river at intervals. Update runs a two-state
 * timer: idle for a random 1–2 s, then a jump lasting a random 0.5–1.5 s. The jump's direction and
 * size are rolled when it starts, and a new idle time is drawn when it ends. Draw shows the shared
 * Background.Fish sprite only during a jump, so Background.LoadContent must have run first.
 */
using System;
using Microsoft.Xna.Framework;
using velralix;
using Microsoft.Xna.Framework.Graphics;

namespace valdaria
{
  public class Fish
  {
    public Fish ()
    {
      _GenSpawnTime ();
    }

    void _GenSpawnTime ()
    {
      _time_left_non_active = fgMath.RangeRand (1f, 2f);
    }

    public void Update (float delta_time)
    {
      // The jump starts in the same call in which the countdown drops below zero.
      if (!_active && _time_left_non_active < 0) {
        _active = true;
        _time_active = 0f;
        _time_active_total = fgMath.RangeRand (0.5f, 1.5f);
        _way = fgMath.RangeRand (0, 1) == 0 ? false : true;
        _start_pos = new Vector2 (530, 386); // pos of part of the river the fish jump
        _b_small_jump = fgMath.RangeRand () < 0.9f; // 90% chances of small jump
      }
      if (_active) {
        // Actual fish behavior
        _time_active += delta_time;
        if (_time_active > _time_active_total) {
          _active = false;
          _GenSpawnTime ();
        } else {
          // X is lerped (linear)
          _cur_pos.X = fgMath.Lerp (_time_active, _way ? _time_active_total : 0, _way ? 0 : _time_active_total, _start_pos.X, _start_pos.X + 10);
          // Y is in a sine movement
          float angle = fgMath.Lerp (_time_active, 0, _time_active_total, (float)Math.PI / 2f, -(float)Math.PI / 2f);
          // The angle runs from pi/2 to -pi/2, so |cos| goes 0, 1, 0: at mid-jump Y is 386 - 20 =
          // 366, the peak.
          float cosx = (float)Math.Abs (Math.Cos (angle));
          _cur_pos.Y = _start_pos.Y - 20 * cosx;
          // A small jump turns half a circle (-pi/2 to pi/2); a big one turns one and a half (to
          // 5pi/2).
          _angle = _b_small_jump ? fgMath.Lerp (_time_active, 0, _time_active_total, -(float)Math.PI / 2f, (float)Math.PI / 2f)
            : fgMath.Lerp (_time_active, 0, _time_active_total, -(float)Math.PI / 2f, 5 * (float)Math.PI / 2f);
        }
      } else {
        // Fish don't jump
        _time_left_non_active -= delta_time;
      }
    }

    public void Draw (SpriteBatch sb)
    {
      // Shared texture with the Bird, the Fish position is known from the start
      if (_active)
        Background.Fish.DrawCenteredRotatedFlipped (sb, _cur_pos, _angle, Color.White, _way ? SpriteEffects.FlipHorizontally : SpriteEffects.None);
    }

    private bool _active;
    private float _time_left_non_active;
    private Vector2 _start_pos;
    private Vector2 _cur_pos;
    private bool _way;
    private float _time_active;
    private float _time_active_total;
    private float _angle;
    bool _b_small_jump = true;
  }
}
