/*
 * Menu-flow tests drive a fresh Play from the main menu. They cover new-game options, quitting,
 * options that persist, the rankings pages, resuming a saved session, buying in the trial and
 * bought states, and the trailer. Tests of persistence dispose one Play and build a second on the
 * same SaveDir, so the second reads what the first wrote. Each test that switches trial mode
 * through the static Play.SetTrial restores it in finally. Private fields are read by reflection
 * where they are checked.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using valdaria;
using velralix;
using Xunit;

namespace tests
{
    public class MenuTests
    {
        [Fact]
        public void GameGoesFromPressStartToTheMainMenu()
        {
            using (Play play = new Play())
            {
                // A new Play is already past PressStart, on MainMenu with play focused and the
                // trial label shown.
                Assert.Null(play.Open("PressStart"));
                Assert.Equal("play", play.Open("MainMenu").FocusedButton.MessageConfirm);
                Assert.Equal("Trial version", play.Text("MainMenu", "m_Registered"));
            }
        }

        [Fact]
        public void PlayOpensTheNewGameDialogWhoseTogglesChooseTheFirstLevelAndDifficulty()
        {
            using (Play play = new Play())
            {
                // With no session saved, play opens newgame instead of resume. The resume test
                // opens resume once a level is saved.
                play.Choose("MainMenu", "play");
                Assert.Null(play.Open("resume"));
                Assert.Equal("Tutorial: Yes", play.Text("newgame", "TutoOption"));

                play.Open("newgame").SetFocusedButton("tuto");
                // Right on tuto turns the tutorial off, and Left on diff gives Hard.
                play.Press(Keys.Right);
                play.Open("newgame").SetFocusedButton("diff");
                play.Press(Keys.Left);
                Assert.Equal("Tutorial: No", play.Text("newgame", "TutoOption"));
                Assert.Equal("Difficulty: Hard", play.Text("newgame", "DiffOption"));

                play.Choose("newgame", "play");
                play.Until(() => GMGame.Get != null);
                // Without the tutorial the game starts on level 1 at the chosen difficulty.
                Assert.Equal(1, GMGame.CurLevelId);
                Assert.Equal(Difficulty.HARD, play.Game.Save.CurGame.Difficulty);
            }
        }

        [Fact]
        public void QuitEndsTheGame()
        {
            using (Play play = new Play())
            {
                bool exiting = false;
                // The handler only records that Exiting was raised; two frames after quit are
                // given before the check.
                play.Game.Exiting += (o, e) => exiting = true;
                play.Choose("MainMenu", "quit");
                play.Frames(2);
                Assert.True(exiting);
            }
        }

        [Fact]
        public void OptionsChangeTheVolumesAndVibrationAndKeepThemAfterARestart()
        {
            string dir, save;
            using (Play play = new Play())
            {
                dir = play.SaveDir;
                // The save sits under SaveDir, in a folder named by GetName, as save.sav.
                save = Path.Combine(dir, play.Game.GetName(), "save.sav");
                play.Choose("MainMenu", "options");
                Assert.Equal("Sound volume: 9", play.Text("options", "SFXVolume"));

                play.Open("options").SetFocusedButton("sfx");
                play.Press(Keys.Left);
                play.Open("options").SetFocusedButton("music");
                play.Press(Keys.Right);
                play.Choose("options", "vibration");
                // Left lowers the sound from 9 to 8, which the audio holds as 0.8. The music step
                // 4 is held as 0.4, and vibration is switched off.
                Assert.Equal("Sound volume: 8", play.Text("options", "SFXVolume"));
                Assert.Equal(0.8f, fgAudio.Get.SoundVolume, 3);
                Assert.Equal(0.4f, fgAudio.Get.MusicVolume, 3);

                play.Choose("options", "back");
                Assert.Null(play.Open("options"));
                play.Frames(2);
            }
            // A second Play on the same folder reads 8, 4 and false back from the save.
            using (Play play = new Play(dir))
            {
                Assert.Equal(8, play.Game.Save.SFXVolume);
                Assert.Equal(4, play.Game.Save.MusicVolume);
                Assert.False(play.Game.Save.Vibration);
            }

            // a corrupt save starts on the defaults and its file is let go
            File.WriteAllText(save, "<Save><SFXVolume>");
            using (Play play = new Play(dir))
            {
                // The broken file leaves SFXVolume at its default of 9. Opening the file with
                // FileShare.None throws if any handle on it is still open, so this succeeds only
                // when the game has released it.
                Assert.Equal(9, play.Game.Save.SFXVolume);
                File.Open(save, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
            }
        }

        [Fact]
        public void RankingsShowTheTablesPageByPageAndGoBack()
        {
            using (Play play = new Play())
            {
                // A score of 100 for Player in table 0 ranks 11th, which puts it on the second
                // page.
                play.Game.TopScoreListContainer.addEntry(0, new TopScoreEntry("Player", 100, 1));
                play.Choose("MainMenu", "rankings");
                play.Until(() => play.Open("Rankings") != null);

                // opens on the page holding the player, the second one, with the row marked
                Assert.Equal("§CYNormal§", play.Open("Rankings").FindVariable("m_Rankings").Value);
                Assert.Equal("§CXPlayer", play.Text("Rankings", "m_name1"));
                Assert.Equal("§CX11", play.Text("Rankings", "m_pos1"));
                // The second row holds a single space.
                Assert.Equal(" ", play.Text("Rankings", "m_name2"));

                // PageUp shows the first page, topped by bearSaver with 45,000 on level 15, and
                // PageDown comes back.
                play.Hold(Keys.PageUp, 0.05f);
                Assert.Equal("bearSaver", play.Text("Rankings", "m_name1"));
                Assert.Equal("45,000", play.Text("Rankings", "m_score1"));
                Assert.Equal("15", play.Text("Rankings", "m_level1"));
                play.Hold(Keys.PageDown, 0.05f);
                Assert.Equal("§CXPlayer", play.Text("Rankings", "m_name1"));

                // Each focus choice switches between the top page and the player's page.
                play.Choose("Rankings", "focus");
                Assert.Equal("bearSaver", play.Text("Rankings", "m_name1"));
                play.Choose("Rankings", "focus");
                Assert.Equal("§CXPlayer", play.Text("Rankings", "m_name1"));

                // table switches to Hard, whose top score is 65,000, and left returns to Normal.
                play.Choose("Rankings", "table");
                Assert.Equal("§CYHard§", play.Open("Rankings").FindVariable("m_Rankings").Value);
                Assert.Equal("bearSaver", play.Text("Rankings", "m_name1"));
                Assert.Equal("65,000", play.Text("Rankings", "m_score1"));
                play.Choose("Rankings", "left");
                Assert.Equal("§CYNormal§", play.Open("Rankings").FindVariable("m_Rankings").Value);

                play.Press(Keys.B);
                play.Until(() => play.Open("MainMenu") != null);
            }
        }

        [Fact]
        public void AFinishedLevelIsSavedAndPlayResumesTheNextLevelAfterARestart()
        {
            string dir;
            using (Play play = new Play())
            {
                dir = play.SaveDir;
                play.NewGame(false);
                play.Press(Keys.A);
                play.PlayUntil(() => play.Open("eol") != null);
                play.Advance(3.6f);
                // Leaving eol with B after the wait writes both save.sav and scores.sav.
                play.Press(Keys.B);
                play.Until(() => play.Open("MainMenu") != null);
                Assert.True(File.Exists(Path.Combine(dir, play.Game.GetName(), "save.sav")));
                Assert.True(File.Exists(Path.Combine(dir, play.Game.GetName(), "scores.sav")));
            }
            using (Play play = new Play(dir))
            {
                // The second Play reads back the cumulated score and the player's ranking.
                int score = play.Game.Save.CurGame.CumulatedLevelSave.Score;
                Assert.True(score > 0);
                Assert.True(play.Game.TopScoreListContainer.getGamertagRank(0, "Player") > 0);

                // With a session saved, play opens resume and shows level 2, that score and
                // Normal.
                play.Choose("MainMenu", "play");
                Assert.Equal("2", play.Text("resume", "m_Level"));
                Assert.Equal(score.ToString(), play.Text("resume", "m_Score"));
                Assert.Equal("Normal", play.Text("resume", "m_Difficulty"));

                play.Choose("resume", "resume");
                play.Until(() => GMGame.Get != null && play.Open("sol") != null);
                Assert.Equal(2, GMGame.CurLevelId);
                Assert.Equal("Level 2", play.Text("sol", "LevelX"));
                // Level 2's sol top text is the StarvingBear string.
                Assert.Equal(play.Game.GetString("StarvingBear"), play.Text("sol", "m_TopText"));
            }
        }

        [Fact]
        public void InTheTrialBuyReachesTheMarketplaceWhichLeavesTheGameUnbought()
        {
            using (Play play = new Play())
            {
                // Console.Out is swapped to count the message boxes written to it, and finally
                // puts it back.
                StringWriter console = new StringWriter();
                TextWriter old = Console.Out;
                Console.SetOut(console);
                try
                {
                    play.Choose("MainMenu", "buy");
                    play.Press(Keys.X);
                }
                finally
                {
                    Console.SetOut(old);
                }
                // Two message-box lines appear after buy and X, yet the game stays in trial, buy
                // stays enabled and no buy dialog is open.
                Assert.Equal(2, console.ToString().Split('\n').Count(l => l.StartsWith("Message box")));
                Assert.True(play.Game.IsTrialMode());
                Assert.True(play.Open("MainMenu").FindButtonByMessage("buy").Enabled);
                Assert.Null(play.Open("buy"));
            }
        }

        [Fact]
        public void OnceBoughtTheBuyDialogThanksThePlayerAndTheBuyButtonTurnsOff()
        {
            using (Play play = new Play())
            {
                try
                {
                    Play.SetTrial(false);
                    // Two frames after trial ends, the buy dialog is open and the main menu's buy
                    // button is disabled.
                    play.Frames(2);
                    Assert.NotNull(play.Open("buy"));
                    Assert.False(play.Open("MainMenu").FindButtonByMessage("buy").Enabled);
                    play.Press(Keys.B);
                    Assert.Null(play.Open("buy"));
                }
                finally
                {
                    Play.SetTrial(true);
                }
            }
        }

        [Fact]
        public void TheTrailerPlaysInTheMenuAndBackStopsIt()
        {
            using (Play play = new Play())
            {
                // fgVideo's private _player is read by reflection and cast to
                // velralix.VideoPlayer.
                FieldInfo player = typeof(fgVideo).GetField("_player", BindingFlags.NonPublic | BindingFlags.Instance);
                // suh starts the trailer. B closes the video dialog and stops the player.
                play.Choose("MainMenu", "suh");
                play.Frames(2);
                Assert.Equal(MediaState.Playing, ((velralix.VideoPlayer)player.GetValue(fgVideo.Get)).State);

                play.Press(Keys.B);
                Assert.Null(play.Open("video"));
                Assert.Equal(MediaState.Stopped, ((velralix.VideoPlayer)player.GetValue(fgVideo.Get)).State);
            }
        }
    }
}
