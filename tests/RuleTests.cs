/*
 * Rule tests come in two groups. GameRuleTests share one LevelFixture through xUnit's
 * IClassFixture, so one Play, already in level 1, serves every test of that class and is disposed
 * after the last one. Because xUnit does not fix the test order, each of those tests calls Empty
 * first. They place creatures with LevelTests.Add and check feeding, slapping, leaving and the
 * spawner's level plan. RuleTests need no running game and check grades, session resume, config
 * blending, and the score tables with their save and load.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using swg18Shared;
using valdaria;
using velralix;
using Xunit;

namespace tests
{
    /// <summary>
    /// One game, in level 1 with its start screen closed, shared by the tests of the rules that
    /// need the game around them. Each test empties the level first.
    /// </summary>
    public sealed class LevelFixture : IDisposable
    {
        /// <summary>
        /// This is the one Play shared by every test of the class, created with the fixture.
        /// </summary>
        public readonly Play Play = new Play();

        /// <summary>
        /// Level 1 is opened and its sol dialog closed once, before the first test of the class.
        /// </summary>
        public LevelFixture()
        {
            Play.NewGame(false);
            Play.Press(Keys.A);
        }

        /// <summary>
        /// Clear drops every creature and StartGame resets the score, so each test's score and
        /// counter checks start from zero whatever ran before.
        /// </summary>
        public Play Empty()
        {
            Spawner.Get.Clear();
            GMGame.Get.Score.StartGame();
            return Play;
        }

        public void Dispose()
        {
            Play.Dispose();
        }
    }

    public class GameRuleTests : IClassFixture<LevelFixture>
    {
        readonly LevelFixture _level;

        public GameRuleTests(LevelFixture level)
        {
            _level = level;
        }

        [Fact]
        public void EveryBuiltAssetAndEveryLevelConfigLoads()
        {
            // Each .xnb under Content becomes a content name: the path relative to Content, with
            // no extension and with forward slashes. For example, Content\lvl\3.xnb becomes lvl/3.
            string root = Path.Combine(AppContext.BaseDirectory, "Content");
            string[] assets = Directory.GetFiles(root, "*.xnb", SearchOption.AllDirectories)
                .Select(f => Path.ChangeExtension(Path.GetRelativePath(root, f), null).Replace('\\', '/')).ToArray();
            // Every built asset must be listed in ContentList.List and must load, and levels 1 to
            // 15 must load as SpawnerConfig.
            Assert.Subset(assets.ToHashSet(), ContentList.List.ToHashSet());
            foreach (string asset in assets)
                Assert.NotNull(_level.Play.Game.Content.Load<object>(asset));
            for (int i = 1; i <= 15; ++i)
                Assert.NotNull(_level.Play.Game.Content.Load<SpawnerConfig>("lvl/" + i));
        }

        [Fact]
        public void PopulateListSpreadsCreaturesOnFreeSpotsAndMovesLostBearsToAnotherZone()
        {
            _level.Empty();
            SpawnerConfig sc = _level.Play.Game.Content.Load<SpawnerConfig>("lvl/12");
            // LevelLength is static and is set to 60 here. The spawn-time range and the
            // few-creature case below depend on it.
            Globals.LevelLength = 60;
            Spawner spawner = Spawner.Get;
            spawner.PopulateList(sc, Difficulty.NORMAL);

            // Level 12 on Normal plans 30 to 120 creatures, sorted by SpawnTime and each within 0
            // to LevelLength.
            Assert.InRange(spawner.List.Count, 30, 120);
            Assert.Equal(spawner.List.OrderBy(s => s.SpawnTime), spawner.List);
            Assert.All(spawner.List, s => Assert.InRange(s.SpawnTime, 0, Globals.LevelLength));
            Assert.Equal(spawner.List.Count, spawner.ListZone.Sum(z => z.Count));

            // Each lost bear is filed in the list of its LostBearZone, which differs from its
            // Zone, and not in its own Zone's list.
            Bear[] lost = spawner.List.OfType<Bear>().Where(b => b.Type == BearType.LOST_BEAR || b.Type == BearType.LOST_BEAR_STARVING).ToArray();
            Assert.NotEmpty(lost);
            foreach (Bear b in lost)
            {
                Assert.NotEqual(b.Zone, b.LostBearZone);
                Assert.Contains(b, spawner.ListZone[(int)b.LostBearZone]);
                Assert.DoesNotContain(b, spawner.ListZone[(int)b.Zone]);
            }

            // a spot is free again once its last creature has had its time on screen
            foreach (var spot in spawner.List.GroupBy(s => new { s.Zone, s.Location }))
            {
                // GroupBy keeps the list's SpawnTime order, so each pair compares consecutive
                // creatures on one spot. The 0.001 allows for float rounding.
                Spawnable[] on_spot = spot.ToArray();
                for (int i = 1; i < on_spot.Length; ++i)
                    Assert.True(on_spot[i].SpawnTime >= on_spot[i - 1].SpawnTime + on_spot[i - 1].SpawnInDuration + on_spot[i - 1].OnScreenDuration - 0.001f);
            }

            // the hard periods are shorter, so more creatures come
            spawner.PopulateList(sc, Difficulty.HARD);
            // The same config on Hard must plan more creatures than on Normal.
            int hard = spawner.List.Count;
            spawner.PopulateList(sc, Difficulty.NORMAL);
            Assert.True(hard > spawner.List.Count);

            // two creatures a level: each third's estimate rounds to none, the last takes both
            SpawnerConfig few = new SpawnerConfig();
            // With LevelLength 60 and every period 30, the level holds 60 / 30 = 2 creatures.
            few.Begin.SpawnPeriodMin = few.Begin.SpawnPeriodMax = few.End.SpawnPeriodMin = few.End.SpawnPeriodMax = 30;
            spawner.PopulateList(few, Difficulty.NORMAL);
            Assert.Equal(2, spawner.List.Count);
        }

        [Fact]
        public void StarvingBearsEatOnTheSecondPillAndSkeletonsOnlyWhileTheButtonIsHeld()
        {
            Play play = _level.Empty();
            Bear starving = LevelTests.Add(new Bear(BearType.STARVING), Zone.NORTH, 0, 0.1f);
            Bear skeleton = LevelTests.Add(new Bear(BearType.SKELETON), Zone.SOUTH, 0, 0.1f);
            play.Until(() => skeleton.State == SpawnableState.VISIBLE);

            // The first pill leaves the starving bear visible and gives 25. The second makes it
            // eat and adds its BEAR_FED_BONUS entry.
            play.Press(Keys.Y);
            Assert.Equal(SpawnableState.VISIBLE, starving.State);
            Assert.Equal(25, GMGame.Get.Score.CurScore);
            play.Press(Keys.Y);
            Assert.Equal(SpawnableState.EATING, starving.State);
            Assert.Equal(25 + Globals.BEAR_FED_BONUS[(int)BearType.STARVING], GMGame.Get.Score.CurScore);

            // the first press starts the hold, which keeps it on screen until the button is let go
            play.WithHeld(Keys.A, () =>
            {
                // One frame with A held locks the skeleton on screen, and letting go unlocks it.
                // Only a hold of 0.5 s feeds it.
                play.Frame();
                Assert.True(skeleton.LockedInVisibleState());
            });
            Assert.False(skeleton.LockedInVisibleState());
            play.Hold(Keys.A, 0.5f);
            Assert.Equal(SpawnableState.EATING, skeleton.State);
            // The two fed bears are the starving bear and the skeleton.
            Assert.Equal(1 + 1, GMGame.Get.Score.CurLevel.BearsFed);
        }

        [Fact]
        public void AStubbornBearRefusesFoodWhileItsHeadIsTurned()
        {
            Play play = _level.Empty();
            // The bear is due at once on EAST, which B reaches.
            Bear stubborn = LevelTests.Add(new Bear(BearType.TURNING_HEAD), Zone.EAST, 0, 0f);
            play.Until(() => stubborn.State == SpawnableState.VISIBLE && stubborn.TurningHeadStatus);
            // B while the head is turned wastes one food and the bear stays visible. Once the head
            // turns back, B feeds it.
            play.Press(Keys.B);
            Assert.Equal(SpawnableState.VISIBLE, stubborn.State);
            Assert.Equal(1, GMGame.Get.Score.CurLevel.FoodWasted);

            play.Until(() => !stubborn.TurningHeadStatus);
            play.Press(Keys.B);
            Assert.Equal(SpawnableState.EATING, stubborn.State);
        }

        [Fact]
        public void ArmoredAndKingTrollsTakeSeveralSlapsEachGivingThemMoreTime()
        {
            Play play = _level.Empty();
            Assert.Equal(1, Globals.SLAPS(TrollType.NORMAL));
            foreach (TrollType type in new[] { TrollType.ANGRY_ARMORED, TrollType.KING })
            {
                // (int)type % 3 keeps the spot among the three spots of a zone.
                Troll troll = LevelTests.Add(new Troll(type), Zone.WEST, (int)type % 3, 0.1f);
                play.Until(() => troll.State == SpawnableState.VISIBLE);
                int slaps = Globals.SLAPS(type);
                Assert.True(slaps > 1);
                for (int i = 1; i < slaps; ++i)
                {
                    float out_time = troll.SpawnOutTime;
                    play.Press(Keys.Left);
                    Assert.Equal(SpawnableState.VISIBLE, troll.State);
                    // Each slap but the last sets SpawnOutTime to 1.5 s per slap still needed. For
                    // a troll needing 3 slaps, the first slap leaves 3.0 s and the second 1.5 s.
                    Assert.Equal(Spawner.Get.LevelTime + 1.5f * (slaps - i), troll.SpawnOutTime, 0.1);
                }
                int score = GMGame.Get.Score.CurScore;
                play.Press(Keys.Left);
                Assert.Equal(SpawnableState.TROLL_SLAPPED, troll.State);
                // The last slap sets TROLL_SLAPPED and applies that type's
                // TROLL_SLAPPED_BONUS_MALUS entry.
                Assert.Equal(score + Globals.TROLL_SLAPPED_BONUS_MALUS[(int)type], GMGame.Get.Score.CurScore);
                play.Until(() => troll.State == SpawnableState.DEAD);
            }
            // Both trolls count as slapped and none as not slapped.
            Assert.Equal(2, GMGame.Get.Score.CurLevel.TrollsSlapped);
            Assert.Equal(0, GMGame.Get.Score.CurLevel.TrollsNotSlapped);
        }

        [Fact]
        public void CreaturesLeftAloneLeaveOnTimeAndCountAsMissed()
        {
            Play play = _level.Empty();
            // Four creatures are due at 0.2 s on spot 1 of each zone.
            Bear bear = LevelTests.Add(new Bear(BearType.NORMAL), Zone.NORTH, 1, 0.2f);
            Bear baby = LevelTests.Add(new Bear(BearType.BABY), Zone.EAST, 1, 0.2f);
            Troll troll = LevelTests.Add(new Troll(TrollType.ANGRY), Zone.SOUTH, 1, 0.2f);
            Bear speedy = LevelTests.Add(new Bear(BearType.SPEEDY), Zone.WEST, 1, 0.2f);
            Assert.Equal(Globals.SPEEDY_BEAR_ON_SCREEN_TIME[0], speedy.OnScreenDuration);
            Assert.True(troll.OnScreenDuration < bear.OnScreenDuration);

            play.Advance(0.1f);
            Assert.Equal(SpawnableState.NOT_BORN, bear.State);
            play.Until(() => bear.State == SpawnableState.SPAWN_IN);
            // While the bear spawns in, the false position has the greater Y. Once it is visible,
            // both positions are equal.
            Assert.True(bear.GetSpawnPosition(false).Y > bear.GetSpawnPosition(true).Y);
            play.Until(() => bear.State == SpawnableState.VISIBLE);
            Assert.Equal(bear.GetSpawnPosition(true), bear.GetSpawnPosition(false));

            // a full pill is wasted on a baby bear
            play.Press(Keys.B);
            Assert.Equal(SpawnableState.VISIBLE, baby.State);
            Assert.Equal(1, GMGame.Get.Score.CurLevel.FoodWasted);

            // Once no creature is active, the normal, baby and speedy bears make 3 missed and the
            // troll 1 not slapped. The wasted pill earned nothing, so the score is 0.
            play.Until(() => Spawner.Get.GetNbActiveSpawnables() == 0);
            LevelSave level = GMGame.Get.Score.CurLevel;
            Assert.Equal(3, level.BearsMissed);
            Assert.Equal(1, level.TrollsNotSlapped);
            Assert.Equal(0, level.Score);
        }
    }

    public class RuleTests
    {
        static LevelSave Level(int wasted, int missed, int trolls_fed)
        {
            // Every level built here also has one troll not slapped, so each grade bound below
            // includes it.
            return new LevelSave { FoodWasted = wasted, BearsMissed = missed, TrollsFed = trolls_fed, TrollsNotSlapped = 1 };
        }

        [Fact]
        public void GradesFollowTheWeightedMistakesAtTheirBounds()
        {
            Assert.Equal(Grade.A_PLUS, Level(0, 0, 0).Grade);
            Assert.Equal(Grade.A, Level(18, 0, 0).Grade);
            Assert.Equal(Grade.B, Level(19, 0, 0).Grade);
            Assert.Equal(Grade.B, Level(0, 4, 0).Grade);
            // One more waste on top of 4 missed bears drops the grade from B to C.
            Assert.Equal(Grade.C, Level(1, 4, 0).Grade);
            Assert.Equal(Grade.C, Level(28, 0, 1).Grade);
            Assert.Equal(Grade.D, Level(0, 3, 1).Grade);
        }

        [Fact]
        public void ASessionResumesAtItsFirstLevelNotDoneUnlessItIsOverOrLost()
        {
            SessionSave s = new SessionSave();
            // A new session starts at CurrentLevel 0 and has nothing to resume.
            Assert.Equal(0, s.CurrentLevel);
            Assert.False(s.IsResumable);

            s.Levels[0].BearsFed = 3;
            s.Levels[1].BearsMissed = 9;
            // Index 1 counts as played with only missed bears, so CurrentLevel is 2, the third
            // level.
            Assert.Equal(2, s.CurrentLevel);
            Assert.True(s.IsResumable);

            s.Levels[2].BearsMissed = 1;
            // 9 + 1 makes 10 missed bears, and later 3 trolls are fed; either ends a game in the
            // level tests, and either makes the session not resumable.
            Assert.False(s.IsResumable);
            s.Levels[2].BearsMissed = 0;
            s.Levels[0].TrollsFed = 3;
            Assert.False(s.IsResumable);

            SessionSave done = new SessionSave();
            foreach (LevelSave l in done.Levels)
                l.BearsFed = 1;
            // All 15 levels played give CurrentLevel 15 and nothing to resume.
            Assert.Equal(15, done.CurrentLevel);
            Assert.False(done.IsResumable);
        }

        [Fact]
        public void SpawnerConfigStatesBlendEveryValueAndReadThemByIndex()
        {
            SpawnerConfigState a = new SpawnerConfigState();
            SpawnerConfigState b = new SpawnerConfigState();
            // Indexes map to fields, as the checks below show. 1 is SpawnPeriodMin (default 0.2),
            // 5 is the NORMAL bear frequency (default 0.5), 12 is LOST_BEAR_STARVING (default 0)
            // and 17 is the KING troll frequency (default 0.2).
            b.SetIndexVal(1, 2f);
            b.SetIndexVal(5, 0f);
            b.SetIndexVal(12, 1f);
            b.SetIndexVal(17, 0.6f);
            b.SetIndexVal(SpawnerConfigState.NbIndexedVals, 5f);

            // Interpolate(0.25, a, b) gives a + (b − a) × 0.25. SpawnPeriodMin becomes 0.2 + 1.8 ×
            // 0.25 = 0.65, the NORMAL frequency becomes 0.5 × 0.75 = 0.375, and LOST_BEAR_STARVING
            // becomes 0.25.
            SpawnerConfigState m = SpawnerConfigState.Interpolate(0.25f, a, b);
            Assert.Equal(0.2f + (2f - 0.2f) * 0.25f, m.SpawnPeriodMin, 4);
            Assert.Equal(0.25f, m.BearTypeFrequency[(int)BearType.LOST_BEAR_STARVING], 4);
            Assert.Equal(0.5f * 0.75f, m.BearTypeFrequency[(int)BearType.NORMAL], 4);
            Assert.Equal(0.2f + 0.4f * 0.25f, m.GetIndexVal(17), 4);
            Assert.Equal(m.TrollTypeFrequency[(int)TrollType.KING], m.GetIndexVal(17));
            // NbIndexedVals is past the last index: writing there changes nothing kept, and
            // reading it gives 0.
            Assert.Equal(0f, m.GetIndexVal(SpawnerConfigState.NbIndexedVals));
            Assert.Equal("BearFreq LOST_BEAR", SpawnerConfigState.GetIndexValName(11));
        }

        [Fact]
        public void LeaderboardsKeepTheBestScoreOfEachGamertagAndFillPages()
        {
            TopScoreListContainer c = new TopScoreListContainer(2, 12);
            // p0 to p11 score 1000 down to 890 in table 0.
            for (int i = 0; i < 12; ++i)
                c.addEntry(0, new TopScoreEntry("p" + i, 1000 - i * 10, 1));
            // A gamertag keeps only its best score. p11 rises from 890 to 995, second place, while
            // p0's 10 does not replace its 1000. low, under all twelve, is not ranked (rank 0).
            c.addEntry(0, new TopScoreEntry("p11", 995, 3));
            c.addEntry(0, new TopScoreEntry("p0", 10, 3));
            c.addEntry(0, new TopScoreEntry("low", 5, 1));

            Assert.Equal(1, c.getGamertagRank(0, "p0"));
            Assert.Equal(2, c.getGamertagRank(0, "p11"));
            Assert.Equal(0, c.getGamertagRank(0, "low"));
            Assert.Equal(0, c.getGamertagRank(1, "p0"));
            // With 12 entries and pages of 10, the last page index is 1; the empty table gives 0.
            Assert.Equal(1, c.getLastPageFromFullList(0, 10));
            Assert.Equal(0, c.getLastPageFromFullList(1, 10));

            TopScoreEntry[] page = new TopScoreEntry[10];
            // Page 1 holds ranks 11 and 12, p9 and p10, since p11 moved up; the rest of the array
            // is null.
            c.fillPageFromFullList(0, 1, page);
            Assert.Equal(new[] { "p9", "p10" }, page.Take(2).Select(e => e.Gamertag));
            Assert.Equal(11, page[0].RankAtLastPageFill);
            Assert.All(page.Skip(2), Assert.Null);
            // The method returns the index of the page holding the gamertag and fills that page.
            // For an unknown name it returns 0 and fills page 0, which starts with p0.
            Assert.Equal(1, c.fillPageThatContainsGamertagFromFullList(0, page, "p10"));
            Assert.Equal(0, c.fillPageThatContainsGamertagFromFullList(0, page, "nobody"));
            Assert.Equal("p0", page[0].Gamertag);

            MemoryStream file = new MemoryStream();
            c.save(new BinaryWriter(file));
            file.Position = 0;
            TopScoreListContainer read = new TopScoreListContainer(2, 12);
            read.addEntry(1, new TopScoreEntry("gone", 1, 1));
            // load replaces the current content: "gone" in table 1 disappears, and p11 reads back
            // second with level 3.
            read.load(new BinaryReader(file));
            Assert.Equal(2, read.getGamertagRank(0, "p11"));
            Assert.Equal(0, read.getGamertagRank(1, "gone"));
            read.fillPageFromFullList(0, 0, page);
            Assert.Equal(3, page[1].Level);
        }
    }
}
