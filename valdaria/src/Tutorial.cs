/*
 * Runs the tutorial level. LoadContent loads the end dialog, sets the shared tooltip background
 * and builds a fixed timeline of tooltips. StartGame fills the Spawner with a scripted set of
 * bears and trolls. Update and Draw act only while the tutorial level is current: they hold level
 * time while selected animals are visible and draw the tooltips. Once every animal is dead, they
 * open the end dialog, whose callback starts level 1, restarts the tutorial or returns to the main
 * menu.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

using velralix;
using swg18Shared;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace valdaria
{
	public class Tutorial : fgManager
	{
		public Tutorial()
		{
		}

		fgMenuDialog _eot;

		List<Tooltip> _tooltips = new List<Tooltip>();

		public override void LoadContent()
		{
			base.LoadContent();

			_eot = GameMode.Content.Load<fgMenuDialog>("dlg/eot");
			_eot.LoadContent();

			Texture2D tex_tooltip = GameMode.Content.Load<Texture2D>("img/tooltip");

			// The top 122 rows of the tooltip texture are the background; the icons are cut from
			// the rows below.
			Tooltip.Background = new fgDrawSprite(tex_tooltip, new Rectangle(0, 0, tex_tooltip.Width, 122));

			// Parameters are screen position, string id, start time and duration in seconds of
			// level time, icon and alignment.
			_tooltips.Add(new Tooltip(new Vector2(547, 360), "Tuto1", 0.7f, 4.5f, new fgDrawSprite(tex_tooltip, new Rectangle(0, 128, 82, 63)), TextAlignment.Center));
			_tooltips.Add(new Tooltip(new Vector2(786, 200), "Tuto2", 3.7f, 1, new fgDrawSprite(tex_tooltip, new Rectangle(0, 192, 134, 63)), TextAlignment.Center));
			_tooltips.Add(new Tooltip(new Vector2(370, 380), "Tuto3", 5.7f, 1, new fgDrawSprite(tex_tooltip, new Rectangle(0, 256, 134, 63)), TextAlignment.Center));
			_tooltips.Add(new Tooltip(new Vector2(400, 200), "Tuto4", 7.5f, 2, new fgDrawSprite(tex_tooltip, new Rectangle(0, 320, 182, 64)), TextAlignment.Center));
			_tooltips.Add(new Tooltip(new Vector2(400, 300), "Tuto5", 9.5f, 5, new fgDrawSprite(tex_tooltip, new Rectangle(0, 384, 64, 64)), TextAlignment.Center));
			// The cast picks the sprite constructor, so this tooltip has no icon and no button
			// label.
			_tooltips.Add(new Tooltip(new Vector2(400,265), "Tuto6", 14.5f, 2, (fgDrawSprite)null, TextAlignment.Center));
			_tooltips.Add(new Tooltip(new Vector2(400, 400), "Tuto7", 15.5f, 2, new fgDrawSprite(tex_tooltip, new Rectangle(192, 128, 64, 64)), TextAlignment.Center));
			_tooltips.Add(new Tooltip(new Vector2(547, 360), "Tuto8", 17.5f, 6, Buttons.BigButton /* BigButton means 'no button display' */, TextAlignment.Center));

		}

		public void StartGame()
		{
			_PopulateSpawner();
		}

		/// <summary>
		/// A bear is created unless bt is COUNT; only then is tt used.
		/// </summary>
		void _AddAnimal(BearType bt, TrollType tt, Zone zone, int location, float spawn_time)
		{
			Spawner spawner = Spawner.Get;

			Spawnable a = null;

			if (bt != BearType.COUNT)
			{
				Bear b = new Bear();
				b.SetType(bt);

				a = b;
			}
			else
			{
				Troll t = new Troll();
				t.SetType(tt);

				a = t;
			}

			a.Zone = zone;
			a.Location = location;
			a.SpawnTime = spawn_time;

			// Each animal must be in both the full list and its zone's list.
			spawner.List.Add(a);
			spawner.ListZone[(int) a.Zone].Add(a);
		}

		void _PopulateSpawner()
		{
			// Cleared first so that restarting the tutorial does not stack animals.
			Spawner.Get.Clear();

			// Six bears and two trolls, in this order; Update addresses some of them by their
			// position in the list.
			_AddAnimal(BearType.NORMAL, TrollType.NORMAL, Zone.NORTH, 0, 4);
			_AddAnimal(BearType.NORMAL, TrollType.NORMAL, Zone.WEST, 0, 6);
			_AddAnimal(BearType.NORMAL, TrollType.NORMAL, Zone.SOUTH, 0, 8);
			_AddAnimal(BearType.NORMAL, TrollType.NORMAL, Zone.EAST, 1, 9);

			_AddAnimal(BearType.COUNT, TrollType.NORMAL, Zone.NORTH, 1, 12);
			_AddAnimal(BearType.COUNT, TrollType.NORMAL, Zone.SOUTH, 2, 16);

			_AddAnimal(BearType.NORMAL, TrollType.NORMAL, Zone.EAST, 2, 21);
			_AddAnimal(BearType.NORMAL, TrollType.NORMAL, Zone.NORTH, 0, 23);
		}

		public override void Update(float delta_time)
		{
			base.Update(delta_time);

			if (GMGame.CurLevelId == (int)Levels.TUTORIAL)
			{
				List<Spawnable> spawnables = Spawner.Get.List;

				// Positions in the spawn order above: the first two bears, the east bear at 9 s
				// and the troll at 16 s.
				int[] indexes = { 0, 1, 3, 5 };

				// Freeze the level time while each of these animals is visible... so the player can see them
				for (int ic = 0; ic < indexes.Length; ic++)
                {
					Spawnable a = spawnables[indexes[ic]];

					if (a.State == SpawnableState.VISIBLE)
					{
						// Setting the time every frame to the end of the spawn-in holds the clock.
						// break means only the first visible animal in this order sets it.
						Spawner.Get.SetLevelTime(a.SpawnTime + a.SpawnInDuration);
						break;
					}
				}

				// E.O.T. dialog
				if (!_eot.IsOpen)
				{
					bool all_dead =true;

					for (int i = 0; i < spawnables.Count; i++)
					{
						// all_dead becomes true only if every spawnable is DEAD. The IsOpen guard
						// keeps the dialog from being reopened every frame.
						if (spawnables[i].State != SpawnableState.DEAD)
						{
							all_dead = false;
						}
					}

					if (all_dead)
					{
						_eot.Open(UICallback);
					}
				}
			}
		}

		public override void Draw(float delta_time)
		{
			base.Draw(delta_time);

			if (GMGame.CurLevelId == (int)Levels.TUTORIAL)
			{
				SpriteBatch sb = fgGame.Get.SpriteBatch;

				// Non-premultiplied blending so the tooltip alpha fades the sprites.
				sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

				for (int i = 0; i < _tooltips.Count; i++)
				{
					_tooltips[i].Draw(sb);
				}

				sb.End();

				// Button labels are drawn after End, outside the sprite batch.
				for (int i = 0; i < _tooltips.Count; i++)
				{
					_tooltips[i].DrawText();
				}
			}
		}

		/// <summary>
		/// Returns true for messages it handled, and false so that other messages pass through.
		/// </summary>
		public bool UICallback(fgMenuDialog sender, string message)
		{
			switch (message)
			{
				case "end_tuto":
					sender.Close(true);
					GMGame.Get.StartGame((int)Levels.LEVEL_1, Game1.Get.Save.CurGame.Difficulty);
					return true;

				case "restart_tuto":
					sender.Close(true);
					GMGame.Get.StartGame((int)Levels.TUTORIAL, Game1.Get.Save.CurGame.Difficulty);
					return true;

				case "mainmenu":
					sender.Close(true);
					Game1.Get.SetGameModeId(Game1.GAME_MODE_MAINMENU);
					return true;
			}

			return false;
		}

		public override void UnloadContent()
		{
			base.UnloadContent();

			// Closes the end dialog if it is still open when the tutorial unloads.
			if (_eot.IsOpen)
			{
				_eot.Close(true);
			}
		}

	};

	
}
