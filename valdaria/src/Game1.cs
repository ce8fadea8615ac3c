/*
 * Sets up and runs the game shell on the velralix framework. The constructor creates the save
 * data, wires localization and UI sound callbacks into the framework singletons, seeds the
 * leaderboard lists and starts in the main menu mode. Framework hooks then load fonts, UI sprites,
 * globals, bloom and the default leaderboard entries, and CreateGameMode turns mode ids into mode
 * objects. The Save instance is shared state: Update and SaveGame copy display settings into it,
 * LoadedCbk can replace it with loaded data, and the sound methods read its volume levels.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using velralix;

using System.Globalization;

namespace valdaria {
public class Game1 : fgGame {
	public const int		FPF = 3;		//// frame per frame

	// Game Mode:
	public const int		GAME_MODE_GAME = 0;
	public const int		GAME_MODE_INTERFACE_EDITOR = 1;
	public const int		GAME_MODE_MAINMENU = 2;
	public const int		GAME_MODE_RANKINGS = 3;

	private static Game1	_this;
	/// <summary>
	/// Returns the instance stored by the constructor, so it stays null until a Game1 has been
	/// built.
	/// </summary>
	public static Game1		Get { get { return _this; } }

	private Save _save;
	public Save		Save { get { return _save; } }

	public TopScoreListContainer TopScoreListContainer;

	private BloomComponent		_bloom_comp;

	private int				_cur_song;

	private Globals			_globals;

	public override string Patate() { return Save.Mail; }
	public override string Beurre() { return Save.GetSerialText(); }


	public override string GetNickName() { return "DFTT"; }

	public override string GetName() {
		return "Don't Feed the Trolls!";
	}

	public override int GetVersion() {
		return 2;
	}

	public override string GetVersionSecretID() {
		return "Pelnovik";
	}

	// Localization

	public override string GetString(string str) {
		// Strings.Culture is overwritten on the next line, so every lookup uses English.
		CultureInfo	c = Strings.Culture;
		c = new CultureInfo("en");
		string	txt = Strings.ResourceManager.GetString(str, c);
		// A missing key gives the key prefixed with "[ERR]" instead of null, so untranslated text
		// shows up on screen.
		if (txt == null) {
			return "[ERR]" + str;
		} else {
			return txt;
		}
	}

	public Game1() {
		// One list per difficulty, matching the boards filled in _FillDefaultLeaderboards and the
		// BestScore slots read in LoadedCbk.
		TopScoreListContainer = new TopScoreListContainer((int)Difficulty.NB_DIF, 100);
		// Set early so that code run later in the constructor can reach this instance through Get.
		_this = this;

		_save = new Save();

		fgDraw.Get.NB_ROUND_LINES = 128;

		SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(fgPlayers.SignedIn);
		fgSave.Get.DeviceRemovedText 		= fgGame.Get.GetString("DeviceRemovedText");
		fgSave.Get.DeviceRemovedTitle 		= fgGame.Get.GetString("DeviceRemovedTitle");
		fgSave.Get.DeviceRemovedButtons.Clear();
		fgSave.Get.DeviceRemovedButtons.Add(fgGame.Get.GetString("DeviceRemovedTryAgain"));

		fgInterface.Get.TranslatedTextFromId 	= GetString;
		fgInterface.Get.PlaySound 				= PlaySoundUI;
		fgInterface.MouseControl = false;

		_bloom_comp = new BloomComponent();

		fgPlayers.NB_PLAYERS = 1;
		fgPlayers.ResetDefault();

		_ActivateLeaderboards(TopScoreListContainer);

		// The game starts in the main menu, not in gameplay.
		SetGameModeId(GAME_MODE_MAINMENU);
		}

	public override fgGameMode CreateGameMode(int gmid) {
		{
		if ( gmid==GAME_MODE_GAME ) {
			return new GMGame();
		}
		}
		{
		// The interface editor id and any unknown id both return null.
		if (gmid == GAME_MODE_INTERFACE_EDITOR) {
			return null;
		} else {
			if (gmid == GAME_MODE_MAINMENU) {
				return new GMMainMenu();
			} else {
				if (gmid == GAME_MODE_RANKINGS) {
					return new GMRankings();
				} else {
					return null;
				}
			}
		}
		}
	}
	//!/ CreateGameMode

	protected override void LoadContent() {
		base.LoadContent();

		_globals = new Globals();

		_bloom_comp.LoadContent();

		// Runs after base.LoadContent and the bloom setup.
		_FillDefaultLeaderboards();
		}

	void _FillDefaultLeaderboards() {
		string[] users = {
						  "bearSaver",
						  "slapper",
						  "TrickyTroll",
						  "k1N6",
						  "hidden12",
						  "Whoops",
						  "dont",
						  "feed",
						  "the",
						  "trolls",
						  };
		int[] scores = {
						45000,
						65000
						};
		int[] scoresDiff = {
							4500,
							6500
							};
		// scores and scoresDiff hold one value per difficulty, so this indexing relies on NB_DIF
		// being at most two.
		for (int i = 0; i < (int)Difficulty.NB_DIF; ++i) {
			int s = scores[i];
			for (int j = 0; j < 10; ++j) {
				// Difficulty 0 runs from 45000 for the first name down to 45000 - 9*4500 = 4500
				// for the tenth, and the last value goes from 15 down to 6.
				Get.TopScoreListContainer.addEntry(i, new TopScoreEntry(users[j], s - j * scoresDiff[i], 15 - j));
				}
			}
		}

	protected override void Initialize() {
		fgInterface.Get.FontLarge = Content.Load<SpriteFont>("font/font_large");
		fgInterface.Get.FontLarge.Spacing = 0f;
		fgInterface.Get.FontSmall = Content.Load<SpriteFont>("font/font_small");
		fgInterface.Get.FontSmall.LineSpacing = 27;
		fgInterface.Get.FontMedium = Content.Load<SpriteFont>("font/font_medium");
		// The normal and hover button images are two stacked 376x64 regions of the same dlg/ui
		// texture, at y 0 and y 64.
		fgInterface.Get.ButtonSprite = new fgDrawSprite(Content.Load<Texture2D>("dlg/ui"), new Rectangle(0, 0, 376, 64));	//// 376, 64
		fgInterface.Get.ButtonSpriteOver = new fgDrawSprite(Content.Load<Texture2D>("dlg/ui"), new Rectangle(0, 64, 376, 64));
		fgInterface.Get.ButtonSpriteOverGlow = null;
		fgInterface.Get.ButtonAdditionalShiftY = 10;

			// The fonts and sprites are set before base.Initialize runs.
			base.Initialize();
		}

	protected override void UnloadContent() {
		base.UnloadContent();
		Content.Unload();
		}

	protected override void Update(GameTime gameTime) {
		// Copied every frame so that the save always reflects the current fullscreen state.
		_save.FullScreen = Resolution.FullScreen;

		base.Update(gameTime);
		}

	protected override void Draw(GameTime gameTime) {

			base.Draw(gameTime);
		}

	public override void DebugDraw() {
	
		base.DebugDraw();
	
	}	
		//// DebugDraw

	public void SaveGame() {
		if (_save != null) {
			// Stores the real resolution so that the saved settings match the display at save
			// time.
			_save.ResolutionX = Resolution.RealWidth;
			_save.ResolutionY = Resolution.RealHeight;
			_save.FullScreen = Resolution.FullScreen;
		}		
		fgSave.Get.Save(_save);
	}

	public void LoadedCbk(object o) {
		if (o != null) {
			_save = (Save)o;
		}
		if (_save != null) {
			// A loaded save whose ResolutionX is zero returns before the best scores and current
			// game are reloaded.
			if (_save.ResolutionX == 0) {
				return;
			}
			if (o != null) {
				_save = (Save)o;
			}
			for (int i = 0; i < (int)Difficulty.NB_DIF; ++i) {
				_save.BestScore[i].LoadFrom(_save.BestScore[i]);
			}
			_save.CurGame.LoadFrom(_save.CurGame);
		}
	}
	//!/ LoadedCbk - fgSave callback


	public SoundEffectInstance PlaySound(string rsc, float volume, float pitch, float pan, bool b_loop) {
		// A negative SFXVolume mutes all effects, and then callers get null instead of an
		// instance.
		if (Save.SFXVolume >= 0) {
			// Pan is clamped to the range 0 to 1 before playback.
			pan = fgMath.Clamp(pan, 0f, 1f);
			return fgAudio.Get.PlaySound(rsc, volume, pitch, pan, b_loop);
		}
		return null;
	}
	//!/ PlaySound


	public SoundEffectInstance PlaySoundUI(string rsc) {
		// UI sounds are looked up under the "snd/" prefix at full volume with no pitch shift or
		// looping.
		return PlaySound("snd/" + rsc, 1f, 0f, 0f, false);
	}

	public SoundEffectInstance PlaySound(string rsc) {
		return PlaySound(rsc, 1f, 0f, 0f, false);
	}
	public SoundEffectInstance PlaySound(string rsc, bool b_loop) {
		return PlaySound(rsc, 1f, 0f, 0f, b_loop);
	}

	public void PlaySong(int i) {
		SetUpVolumes();
		_cur_song = i;
	}

	public void PlayNextSong() {
	}
	public void SetUpVolumes() {
		// The float casts keep the division from truncating, so a MusicVolume of 5 with a
		// MAX_VOLUME of 10 gives 0.5 rather than 0.
		fgAudio.Get.MusicVolume = (float) Save.MusicVolume / (float) Save.MAX_VOLUME;
		fgAudio.Get.SoundVolume = (float) Save.SFXVolume / (float) Save.MAX_VOLUME;
	}
	//!/ SetUpVolumes
}		//// class Game1

}		//// namespace valdaria
