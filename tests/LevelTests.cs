/*
 * End-to-end tests drive a whole game through a Play object: they start sessions, press keys,
 * advance game time and read the open menu dialogs. They then assert on the spawner's creatures,
 * the score and the saved session. Tests that need a controlled level start one with EmptyLevel,
 * which clears the planned creatures, and then place their own through Add. Add writes straight
 * into the spawner's main list and its per-zone list. GMGame.Get, Spawner.Get and
 * GMGame.CurLevelId are read as static state, so each assertion sees whatever the preceding
 * presses and frames left behind.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using swg18Shared;
using valdaria;
using velralix;
using Xunit;

namespace tests
{
    public class LevelTests
    {
        /// <summary>
        /// Reads the private instance field _texts of the current game's AnimTexts by reflection
        /// and casts it to a list. If that field is renamed, GetField returns null and the call
        /// throws. The tests read its last entry right after a press.
        /// </summary>
        static List<AnimText> AnimTextsShown()
        {
            return (List<AnimText>)typeof(AnimTexts).GetField("_texts", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GMGame.Get.AnimTexts);
        }

        /// <summary>
        /// Puts a creature in the level as the tutorial script does, due in the given seconds.
        /// </summary>
        public static T Add<T>(T s, Zone zone, int location, float in_seconds) where T : Spawnable
        {
            s.Zone = zone;
            s.Location = location;
            // SpawnTime is absolute level time, so a delay of 0.1 s added to a LevelTime of 12.0
            // makes the creature due at 12.1.
            s.SpawnTime = Spawner.Get.LevelTime + in_seconds;
            // Both lists are filled here. This keeps the rule, checked in the PopulateList test,
            // that the per-zone lists together hold as many entries as the main list; the zone
            // list is picked by the zone's integer value.
            Spawner.Get.List.Add(s);
            Spawner.Get.ListZone[(int)zone].Add(s);
            return s;
        }

        /// <summary>
        /// A level started and its start screen closed, with the planned creatures taken away.
        /// </summary>
        static Play EmptyLevel()
        {
            Play play = new Play();
            // False skips the tutorial, so the game starts on level 1; the tests that pass true
            // land on level 0.
            play.NewGame(false);
            play.Press(Keys.A);
            // A closes the sol dialog, and the level's plan is already in the list by then (the
            // level-flow test counts it after this same press), so clearing must come after the
            // press.
            Spawner.Get.Clear();
            return play;
        }

        [Fact]
        public void TheTutorialHoldsTheClockOnEachShownCreatureAndEndsOnItsDialog()
        {
            using (Play play = new Play())
            {
                // True starts the tutorial, level 0, whose sol dialog shows the Tutorial item
                // instead of LevelX.
                play.NewGame(true);
                Assert.Equal(0, GMGame.CurLevelId);
                Assert.True(play.Open("sol").FindItemById("Tutorial").Visible);
                Assert.False(play.Open("sol").FindItemById("LevelX").Visible);
                play.Press(Keys.A);
                Assert.Null(play.Open("sol"));

                // The tutorial plans 8 creatures, and the first one is watched to show that the
                // clock holds for it.
                Spawnable first = Spawner.Get.List[0];
                Assert.Equal(8, Spawner.Get.List.Count);
                play.Until(() => first.State == SpawnableState.VISIBLE);
                // Three more seconds pass, yet the creature stays visible and LevelTime stays at
                // SpawnTime + SpawnInDuration (to one decimal), so the level clock waits for input
                // on a shown tutorial creature.
                play.Advance(3);
                Assert.Equal(SpawnableState.VISIBLE, first.State);
                Assert.Equal(first.SpawnTime + first.SpawnInDuration, Spawner.Get.LevelTime, 1);

                // Y feeds the waiting creature, which starts eating and gives 100 points.
                play.Press(Keys.Y);
                Assert.Equal(SpawnableState.EATING, first.State);
                Assert.Equal(100, GMGame.Get.Score.CurScore);

                play.PlayUntil(() => play.Open("eot") != null);
                // 6 bears fed and 2 trolls slapped account for all 8 planned creatures by the time
                // eot opens.
                Assert.Equal(6, GMGame.Get.Score.CurLevel.BearsFed);
                Assert.Equal(2, GMGame.Get.Score.CurLevel.TrollsSlapped);
                // restart_tuto keeps level 0 and puts every creature back to NOT_BORN, so A
                // replays the same tutorial.
                play.Choose("eot", "restart_tuto");
                Assert.Equal(0, GMGame.CurLevelId);
                Assert.All(Spawner.Get.List, s => Assert.Equal(SpawnableState.NOT_BORN, s.State));

                play.Press(Keys.A);
                play.PlayUntil(() => play.Open("eot") != null);
                // end_tuto moves on to level 1 and its sol dialog.
                play.Choose("eot", "end_tuto");
                Assert.Equal(1, GMGame.CurLevelId);
                Assert.Equal("Level 1", play.Text("sol", "LevelX"));

                // Leaving through Pause and starting the tutorial again lets the eot mainmenu
                // choice be checked as well.
                play.Press(Keys.Escape);
                play.Choose("Pause", "mainmenu");
                play.Until(() => play.Open("MainMenu") != null);
                play.NewGame(true);
                play.Press(Keys.A);
                play.PlayUntil(() => play.Open("eot") != null);
                play.Choose("eot", "mainmenu");
                play.Until(() => play.Open("MainMenu") != null);
            }
        }

        [Fact]
        public void InALevelFoodAndSlapsScoreAndTheEndDialogLeadsToTheNextLevel()
        {
            using (Play play = new Play())
            {
                play.NewGame(false);
                Assert.Equal("Level 1", play.Text("sol", "LevelX"));
                Assert.True(play.Open("sol").FindItemById("GO").Visible);
                Assert.False(play.Open("sol").FindItemById("Buy").Visible);
                play.Press(Keys.A);

                // the level's own plan spreads the creatures over the four zones and three spots
                Assert.True(Spawner.Get.List.Count > 10);
                // Every zone is used at least once: the count of distinct zones equals
                // Zone.NB_ZONES.
                Assert.Equal((int)Zone.NB_ZONES, Spawner.Get.List.Select(s => s.Zone).Distinct().Count());
                Assert.Equal(Spawnable.LOCATIONS_PER_ZONE, Spawner.Get.List.Select(s => s.Location).Distinct().Count());

                // The plan is replaced by one creature per zone, all due 0.1 s later, so each key
                // below acts on a known creature.
                Spawner.Get.Clear();
                Bear fed = Add(new Bear(BearType.NORMAL), Zone.NORTH, 0, 0.1f);
                Troll slapped = Add(new Troll(TrollType.NORMAL), Zone.EAST, 0, 0.1f);
                Bear bear_slapped = Add(new Bear(BearType.NORMAL), Zone.SOUTH, 0, 0.1f);
                Troll troll_fed = Add(new Troll(TrollType.NORMAL), Zone.WEST, 0, 0.1f);
                play.Until(() => fed.State == SpawnableState.VISIBLE);

                // Each key reaches one zone, as the states and counters below show: Y the north
                // spot, Right the east, Down the south and X the west.
                play.Press(Keys.Y);
                Assert.Equal(SpawnableState.EATING, fed.State);
                // A fed bear adds 100, and the floating text is "+100" in LimeGreen.
                Assert.Equal(100, GMGame.Get.Score.CurScore);
                Assert.Equal(Color.LimeGreen, AnimTextsShown().Last().Color);
                Assert.Equal("+100", AnimTextsShown().Last().Text.ToString());

                play.Press(Keys.Right);
                Assert.Equal(SpawnableState.TROLL_SLAPPED, slapped.State);
                // A slapped troll also adds 100: 100 becomes 200.
                Assert.Equal(200, GMGame.Get.Score.CurScore);
                Assert.Equal(Color.LimeGreen, AnimTextsShown().Last().Color);

                play.Press(Keys.Down);
                // A slapped bear costs 100, so 200 becomes 100, and the text turns OrangeRed.
                Assert.Equal(100, GMGame.Get.Score.CurScore);
                Assert.Equal(Color.OrangeRed, AnimTextsShown().Last().Color);

                play.Press(Keys.X);
                Assert.Equal(SpawnableState.EATING, troll_fed.State);
                // A fed troll costs 200, so 100 becomes 0, shown as "-200".
                Assert.Equal(0, GMGame.Get.Score.CurScore);
                Assert.Equal("-200", AnimTextsShown().Last().Text.ToString());
                Assert.Equal(Color.OrangeRed, AnimTextsShown().Last().Color);

                // the slapped bear was never fed: it leaves missed
                play.Until(() => bear_slapped.State == SpawnableState.DEAD);
                // One of each mistake is counted, plus one slapped troll; the fed bear is checked
                // later on the session save.
                LevelSave level = GMGame.Get.Score.CurLevel;
                Assert.Equal(1, level.BearsMissed);
                Assert.Equal(1, level.BearsSlapped);
                Assert.Equal(1, level.TrollsFed);
                Assert.Equal(1, level.TrollsSlapped);

                Assert.Null(play.Open("eol"));
                // eol opens only after LevelTime has passed Globals.LevelLength.
                play.Until(() => play.Open("eol") != null, 45);
                Assert.True(Spawner.Get.LevelTime > Globals.LevelLength);
                Assert.Equal("Level 1 completed!", play.Text("eol", "m_Title"));
                // The troll count is shown against three, the number of fed trolls that ends a
                // game in the three-troll test.
                Assert.Equal("1 (1)", play.Text("eol", "m_BearsFed"));
                Assert.Equal("1 (1/3)", play.Text("eol", "m_TrollsFed"));
                Assert.Equal(Grade.C, GMGame.Get.Score.Grade);
                // The finished level is already in the session save, and index 0 holds level 1.
                Assert.Equal(1, play.Game.Save.CurGame.Levels[0].BearsFed);

                // A pressed at once is ignored and eol stays open. After 3.6 s, the same key moves
                // to level 2.
                play.Press(Keys.A);
                Assert.NotNull(play.Open("eol"));
                play.Advance(3.6f);
                play.Press(Keys.A);
                Assert.Equal(2, GMGame.CurLevelId);
                Assert.Equal("Level 2", play.Text("sol", "LevelX"));
            }
        }

        [Fact]
        public void AShoulderHeldMakesAMiniPillThatOnlyABabyBearTakes()
        {
            using (Play play = EmptyLevel())
            {
                // The normal bear is at north, which Y reaches, and the baby bear is at south,
                // which A reaches.
                Bear normal = Add(new Bear(BearType.NORMAL), Zone.NORTH, 0, 0.1f);
                Bear baby = Add(new Bear(BearType.BABY), Zone.SOUTH, 0, 0.1f);
                play.Until(() => baby.State == SpawnableState.VISIBLE);

                // While LeftShift is held, MiniPill is on: the normal bear refuses the pill from
                // Y, so one food is wasted, and the baby bear takes the pill from A.
                play.WithHeld(Keys.LeftShift, () =>
                {
                    play.Press(Keys.Y);
                    play.Press(Keys.A);
                    Assert.True(GMGame.Get.MiniPill);
                });

                // MiniPill goes back to false once the shoulder button is let go.
                Assert.False(GMGame.Get.MiniPill);
                Assert.Equal(SpawnableState.VISIBLE, normal.State);
                Assert.Equal(1, GMGame.Get.Score.CurLevel.FoodWasted);
                Assert.Equal(SpawnableState.EATING, baby.State);
                Assert.Equal(1, GMGame.Get.Score.CurLevel.BearsFed);
            }
        }

        [Fact]
        public void ThreeTrollsFedEndTheGameAndPlayAgainStartsANewSession()
        {
            using (Play play = EmptyLevel())
            {
                // Three normal trolls appear one at a time on the north spots 0, 1 and 2, and each
                // is fed with Y before the next is added.
                for (int i = 0; i < 3; ++i)
                {
                    Troll t = Add(new Troll(TrollType.NORMAL), Zone.NORTH, i, 0.1f);
                    play.Until(() => t.State == SpawnableState.VISIBLE);
                    play.Press(Keys.Y);
                }
                play.Frames(2);
                Assert.Equal("Game over", play.Text("eol", "m_Title"));
                Assert.True(play.Open("eol").FindItemById("m_LoseText").Visible);
                Assert.StartsWith("You fed 3 trolls", play.Text("eol", "m_LoseText"));
                // _eol_grade is private and is read by reflection; a lost game grades F.
                Assert.Equal(Grade.F, (Grade)typeof(GMGame).GetField("_eol_grade", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GMGame.Get));

                // After the 3.6 s wait, A starts a new session at level 1, and its cumulated troll
                // count is back at zero.
                play.Advance(3.6f);
                play.Press(Keys.A);
                Assert.Equal(1, GMGame.CurLevelId);
                Assert.NotNull(play.Open("sol"));
                Assert.Equal(0, play.Game.Save.CurGame.CumulatedLevelSave.TrollsFed);
            }
        }

        [Fact]
        public void TenBearsMissedEndTheGameWhoseScoreEntersTheRankings()
        {
            using (Play play = EmptyLevel())
            {
                // i % 4 picks the zone and i / 4 the spot, so i = 9 goes to zone value 1, spot 2.
                // Each bear is due half a second after the one before, and the last is due at 0.1
                // + 9 × 0.5 = 4.6 s.
                for (int i = 0; i < 10; ++i)
                    Add(new Bear(BearType.NORMAL), (Zone)(i % 4), i / 4, 0.1f + i * 0.5f);
                // This is read before the troll is added, so Last is the tenth bear.
                Bear last = (Bear)Spawner.Get.List.Last();
                Troll t = Add(new Troll(TrollType.NORMAL), Zone.EAST, 2, 0.1f);
                play.Until(() => t.State == SpawnableState.VISIBLE);
                // Slapping the troll gives the only points of this game, 100.
                play.Press(Keys.Right);
                int score = GMGame.Get.Score.CurScore;
                Assert.Equal(100, score);

                play.Until(() => play.Open("eol") != null);
                // The tenth missed bear ends the game while it is still leaving, in SPAWN_OUT.
                Assert.Equal(SpawnableState.SPAWN_OUT, last.State);
                Assert.StartsWith("You missed 10 bears", play.Text("eol", "m_LoseText"));
                // Ten stored scores rank above 100, so Player is placed 11th both on eol and in
                // table 0.
                Assert.Equal("#11", play.Text("eol", "m_OnlineRank"));
                Assert.Equal(11, play.Game.TopScoreListContainer.getGamertagRank(0, "Player"));

                play.Advance(3.6f);
                // X on eol leads to Rankings, where the player's row comes first on its page with
                // the score kept above.
                play.Press(Keys.X);
                play.Until(() => play.Open("Rankings") != null);
                Assert.Equal("§CXPlayer", play.Text("Rankings", "m_name1"));
                Assert.Equal("§CX" + score, play.Text("Rankings", "m_score1"));
            }
        }

        [Fact]
        public void InTheTrialLevelSixOffersBuyAndPaidLevelFifteenEndsTheGame()
        {
            using (Play play = new Play())
            {
                // Levels 1 to 5 marked as played make resume continue at level 6.
                for (int i = 0; i < 5; ++i)
                    play.Game.Save.CurGame.Levels[i].BearsFed = 1;
                play.Choose("MainMenu", "play");
                play.Choose("resume", "resume");
                play.Until(() => GMGame.Get != null && play.Open("sol") != null);
                Assert.Equal(6, GMGame.CurLevelId);
                Assert.Equal(play.Game.GetString("StubbornBear"), play.Text("sol", "m_TopText"));
                fgMenuDialog sol = play.Open("sol");
                // In the trial, level 6 shows Buy, MainMenu and SOLBuy instead of GO. A does not
                // start the level: sol stays open and LevelTime stays 0.
                Assert.False(sol.FindItemById("GO").Visible);
                Assert.True(sol.FindItemById("Buy").Visible && sol.FindItemById("MainMenu").Visible && sol.FindItemById("SOLBuy").Visible);

                play.Press(Keys.A);
                play.Advance(1);
                Assert.NotNull(play.Open("sol"));
                Assert.Equal(0, Spawner.Get.LevelTime);
                Assert.True(play.Game.IsTrialMode());
                play.Press(Keys.B);
                play.Until(() => play.Open("MainMenu") != null);

                try
                {
                    // SetTrial is static, so the finally block sets it back to trial for the tests
                    // that follow.
                    Play.SetTrial(false);
                    play.Frames(2);
                    // Leaving trial opens the buy dialog, as the buy test shows, and B closes it.
                    play.Press(Keys.B);
                    // Fourteen levels marked as played make resume continue at level 15.
                    for (int i = 0; i < 14; ++i)
                        play.Game.Save.CurGame.Levels[i].BearsFed = 1;
                    play.Choose("MainMenu", "play");
                    play.Choose("resume", "resume");
                    play.Until(() => GMGame.Get != null && play.Open("sol") != null);
                    Assert.Equal(15, GMGame.CurLevelId);
                    Assert.True(play.Open("sol").FindItemById("GO").Visible);
                    play.Press(Keys.A);
                    // With nothing planned, no creature is fed or missed, and eol opens when the
                    // time is up.
                    Spawner.Get.Clear();
                    play.Until(() => play.Open("eol") != null, 65);
                    // After the last level, eol has no B item, and A opens eog with the EOGNormal
                    // text.
                    Assert.False(play.Open("eol").FindItemById("B").Visible);
                    play.Advance(3.6f);
                    play.Press(Keys.A);
                    Assert.NotNull(play.Open("eog"));
                    Assert.Equal(play.Game.GetString("EOGNormal"), play.Text("eog", "m_EndGame"));
                    play.Choose("eog", "mainmenu");
                    play.Until(() => play.Open("MainMenu") != null);
                }
                finally
                {
                    Play.SetTrial(true);
                }
            }
        }

        [Fact]
        public void PauseStopsTheClockAndLeadsToTheOtherMenus()
        {
            using (Play play = EmptyLevel())
            {
                play.Press(Keys.Escape);
                Assert.NotNull(play.Open("Pause"));
                Assert.Equal("resume", play.Open("Pause").FocusedButton.MessageConfirm);
                // A second of pause leaves LevelTime unchanged. After resume, a second adds more
                // than half a second.
                float time = Spawner.Get.LevelTime;
                play.Advance(1);
                Assert.Equal(time, Spawner.Get.LevelTime);

                play.Choose("Pause", "resume");
                Assert.Null(play.Open("Pause"));
                play.Advance(1);
                Assert.True(Spawner.Get.LevelTime > time + 0.5f);

                play.Press(Keys.Escape);
                play.Choose("Pause", "options");
                Assert.NotNull(play.Open("options"));
                play.Press(Keys.B);
                Assert.Null(play.Open("options"));

                // In the trial, buy from Pause leaves Pause open and the game still in trial.
                play.Choose("Pause", "buy");
                Assert.NotNull(play.Open("Pause"));
                Assert.True(play.Game.IsTrialMode());

                play.Choose("Pause", "rankings");
                play.Until(() => play.Open("Rankings") != null);
                play.Press(Keys.B);
                play.Until(() => play.Open("MainMenu") != null);

                play.NewGame(false);
                play.Press(Keys.A);
                play.Press(Keys.Escape);
                play.Choose("Pause", "mainmenu");
                play.Until(() => play.Open("MainMenu") != null);
                // Leaving to the main menu ends the level, so GMGame.Get becomes null.
                Assert.Null(GMGame.Get);
            }
        }
    }
}
