/*
 * Draws the layered scenery with spawned creatures placed between the layers, and runs the bird
 * and fish animations. LoadContent must run first. It loads five layer textures, cuts the bird and
 * fish sprites from one shared sheet, and fills a table of zone/location slots for each layer.
 * Draw paints each layer in order and, right after it, asks Spawner to draw whatever stands in
 * that layer's slots, so later layers cover creatures in earlier ones. DrawDoodads paints the bird
 * and fish into a batch the caller has already begun.
 */
using Microsoft.Xna.Framework.Graphics;
using velralix;
using Microsoft.Xna.Framework;

namespace valdaria
{
  /// <summary>
  /// Pairs a zone with a slot index; Spawner.DrawInLocation draws the creatures whose Zone and
  /// Location both match.
  /// </summary>
  public class BearPos
  {
    public Zone Zone;
    public int  Location;

    public BearPos (Zone zone, int iloc)
    {
      this.Zone = zone;
      this.Location = iloc;
    }
  }

  public class Background : fgManager
  {
    public static fgDrawSprite[] Birds;
    public static fgDrawSprite Fish;

    /// <summary>
    /// Reads the first layer, so it is valid only after LoadContent has run.
    /// </summary>
    public int TextureWidth { get { return _bg [0].Width; } }

    private Texture2D[] _bg = new Texture2D[5];
    private System.Collections.Generic.List<BearPos>[] _bears = new System.Collections.Generic.List<BearPos>[5];
    private Bird _bird = new Bird ();
    private Fish _fish = new Fish ();

    public override void LoadContent ()
    {
      base.LoadContent ();

      for (int i = 0; i < _bg.Length; ++i) {
        _bg [i] = GameMode.Content.Load<Texture2D> ("img/bg" + (i + 1).ToString () + "-01");
      }

      Birds = new fgDrawSprite[4];
      var bird_tex = GameMode.Content.Load<Texture2D> ("img/lost");
      for (int i = 0; i < Birds.Length; ++i) {
        // Four 48x34 frames side by side on row y 274, at x 0, 48, 96 and 144.
        Birds [i] = new fgDrawSprite (bird_tex, new Rectangle (i * 48, 48 + 226, 48, 34));
      }

      // Fish same tex
      Fish = new fgDrawSprite (bird_tex, new Rectangle (256, 271, 44, 28));

      for (int i = 0; i < _bears.Length; ++i) {
        _bears [i] = new System.Collections.Generic.List<BearPos> ();
      }
      //north
      _bears [0].Add (new BearPos (Zone.NORTH, 1));
      _bears [0].Add (new BearPos (Zone.NORTH, 0));
      _bears [0].Add (new BearPos (Zone.NORTH, 2));
      _bears [0].Add (new BearPos (Zone.WEST, 0));
      //west
      _bears [1].Add (new BearPos (Zone.EAST, 0));
      _bears [1].Add (new BearPos (Zone.WEST, 1));
      //southwest
      _bears [2].Add (new BearPos (Zone.WEST, 2));
      _bears [2].Add (new BearPos (Zone.EAST, 1));
      _bears [2].Add (new BearPos (Zone.SOUTH, 0));
      //south
      _bears [3].Add (new BearPos (Zone.EAST, 2));
      _bears [3].Add (new BearPos (Zone.SOUTH, 1));
      _bears [3].Add (new BearPos (Zone.SOUTH, 2));
    }

    public override void Update (float delta_time)
    {
      base.Update (delta_time);
      _bird.Update (delta_time);
      _fish.Update (delta_time);
    }

    public override void Draw (float delta_time)
    {
      base.Draw (delta_time);
      var sb = fgGame.Get.SpriteBatch;

      sb.Begin (SpriteSortMode.Deferred, BlendState.AlphaBlend);
      for (int i = 0; i < _bg.Length; ++i) {
        sb.Draw (_bg [i], Vector2.Zero, Color.White);
        if (_bears [i].Count > 0) {
          for (int j = 0; j < _bears [i].Count; ++j) {
            Spawner.Get.DrawInLocation (sb, _bears [i] [j]);
          }
        }
      }
      sb.End ();
    }

    public void DrawDoodads (SpriteBatch sb)
    {
      _bird.Draw (sb);
      _fish.Draw (sb);
    }
  }
}
