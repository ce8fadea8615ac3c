using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using valdaria;
using velralix;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace tests
{
    /// <summary>
    /// Runs the real Game1 frame by frame under the virtual display, with its saves in a
    /// temporary folder, and plays it through the keyboard pad as a player would.
    /// </summary>
    public sealed class Play : IDisposable
    {
        static readonly FieldInfo _accumulated = typeof(Game).GetField("_accumulatedElapsedTime", BindingFlags.NonPublic | BindingFlags.Instance);
        static readonly FieldInfo _timer = typeof(Game).GetField("_gameTimer", BindingFlags.NonPublic | BindingFlags.Instance);
        static readonly FieldInfo _previous_ticks = typeof(Game).GetField("_previousTicks", BindingFlags.NonPublic | BindingFlags.Instance);
        static List<Keys> _keys { get { return (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); } }

        public readonly Game1 Game;
        public readonly string SaveDir;

        /// <summary>
        /// Starts the game on the save folder given (a new one when null) and plays it to the
        /// main menu.
        /// </summary>
        public Play(string save_dir = null)
        {
            SaveDir = save_dir ?? Path.Combine(Path.GetTempPath(), "valdaria-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XNA_STORAGE_DIR", SaveDir);
            StartSound();
            Game = new Game1();
            _keys.Clear();
            Until(() => Open("PressStart") != null, 20);
            Press(Keys.Enter);
            Until(() => Open("MainMenu") != null && fgSave.Get.Loaded);
        }

        /// <summary>
        /// A disposed game shuts MonoGame's sound down; the next one starts it again.
        /// </summary>
        public static void StartSound()
        {
            FieldInfo sound_state = typeof(SoundEffect).GetField("_systemState", BindingFlags.NonPublic | BindingFlags.Static);
            sound_state.SetValue(null, Enum.ToObject(sound_state.FieldType, 0));
            SoundEffect.Initialize();
        }

        public void Dispose()
        {
            _keys.Clear();
            Game.Dispose();
            // the disposed game leaves its GL context queued for deletion after SDL has shut
            // down; the run loop of a later Game.Run (the crash test) would delete it and crash
            ((List<IntPtr>)typeof(Microsoft.Xna.Framework.Graphics.GraphicsDevice).GetField("_disposeContexts", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        }

        /// <summary>
        /// Runs one frame of the given number of fixed updates. The game's own clock is held, so
        /// it sees only the game time given here, however long the frame takes to draw.
        /// </summary>
        void Run(long updates)
        {
            Stopwatch timer = (Stopwatch)_timer.GetValue(Game);
            if (timer != null)
            {
                timer.Stop();
                _previous_ticks.SetValue(Game, timer.Elapsed.Ticks);
            }
            _accumulated.SetValue(Game, TimeSpan.FromTicks(Game.TargetElapsedTime.Ticks * updates));
            Game.RunOneFrame();
        }

        /// <summary>
        /// Runs one frame of one fixed update (1/60 s of game time).
        /// </summary>
        public void Frame()
        {
            Run(1);
        }

        public void Frames(int n)
        {
            for (int i = 0; i < n; ++i)
                Frame();
        }

        /// <summary>
        /// Runs the game for the given game time, in frames of as many updates as the game takes
        /// in one frame (under half a second).
        /// </summary>
        public void Advance(float seconds)
        {
            long updates = Math.Max(1, (long)Math.Round(seconds / Game.TargetElapsedTime.TotalSeconds));
            long most = Game.MaxElapsedTime.Ticks / Game.TargetElapsedTime.Ticks;
            for (; updates > most; updates -= most)
                Run(most);
            Run(updates);
        }

        /// <summary>
        /// Runs frames until the condition holds, failing after the given game time.
        /// </summary>
        public void Until(Func<bool> condition, float seconds = 10)
        {
            for (float t = 0; !condition(); t += 0.1f)
            {
                Assert.True(t < seconds, "timed out");
                Advance(0.1f);
            }
        }

        public void Press(Keys key)
        {
            _keys.Add(key);
            Frame();
            _keys.Remove(key);
            Frame();
        }

        public void Hold(Keys key, float seconds)
        {
            _keys.Add(key);
            Advance(seconds);
            _keys.Remove(key);
            Frame();
        }

        /// <summary>
        /// Runs the action with the key held down.
        /// </summary>
        public void WithHeld(Keys key, Action action)
        {
            _keys.Add(key);
            action();
            _keys.Remove(key);
            Frame();
        }

        /// <summary>
        /// The open dialog of that name, or null.
        /// </summary>
        public fgMenuDialog Open(string name)
        {
            return fgInterface.Get.Dialogs.LastOrDefault(d => d.Name == name && d.IsOpen);
        }

        /// <summary>
        /// Focuses the button that sends message in the dialog and presses A on it.
        /// </summary>
        public void Choose(string dialog, string message)
        {
            fgMenuDialog d = Open(dialog);
            Assert.NotNull(d);
            d.SetFocusedButton(message);
            Assert.NotNull(d.FocusedButton);
            Press(Keys.A);
        }

        public string Text(string dialog, string item_id)
        {
            return Open(dialog).FindItemById(item_id).GeneratedText;
        }

        /// <summary>
        /// From the main menu: Play, the new-game dialog with the tutorial on or off, and Play
        /// again, up to the level's start screen.
        /// </summary>
        public void NewGame(bool tutorial)
        {
            Choose("MainMenu", "play");
            if (Text("newgame", "TutoOption").EndsWith(tutorial ? "No" : "Yes"))
            {
                Open("newgame").SetFocusedButton("tuto");
                Press(Keys.Right);
            }
            Choose("newgame", "play");
            Until(() => GMGame.Get != null && Open("sol") != null);
        }

        public static Keys FeedKey(Zone z)
        {
            return new[] { Keys.Y, Keys.B, Keys.A, Keys.X }[(int)z];
        }

        public static Keys SlapKey(Zone z)
        {
            return new[] { Keys.Up, Keys.Right, Keys.Down, Keys.Left }[(int)z];
        }

        /// <summary>
        /// Plays like a careful player until the condition holds: in each zone, the creature due
        /// to leave first is fed if it is a bear (twice if starving, with a mini pill if a baby)
        /// and slapped if it is a troll.
        /// </summary>
        public void PlayUntil(Func<bool> condition, float seconds = 120)
        {
            for (float t = 0; !condition(); t += 0.1f)
            {
                Assert.True(t < seconds, "timed out");
                Advance(0.1f);
                if (fgInterface.Get.IsAnyDialogOpen())
                    continue;
                for (int z = 0; z < (int)Zone.NB_ZONES; ++z)
                {
                    Spawnable s = Spawner.Get.ListZone[z]
                        .Where(c => c.State == SpawnableState.VISIBLE || c.State == SpawnableState.SPAWN_IN)
                        .OrderBy(c => c.SpawnOutTime).FirstOrDefault();
                    Bear bear = s as Bear;
                    if (s is Troll)
                        Press(SlapKey((Zone)z));
                    else if (bear != null && bear.Type == swg18Shared.BearType.BABY)
                        WithHeld(Keys.LeftShift, () => Press(FeedKey((Zone)z)));
                    else if (bear != null)
                    {
                        Press(FeedKey((Zone)z));
                        if (bear.Type == swg18Shared.BearType.STARVING || bear.Type == swg18Shared.BearType.LOST_BEAR_STARVING)
                            Press(FeedKey((Zone)z));
                        if (bear.Type == swg18Shared.BearType.SKELETON)
                            Hold(FeedKey((Zone)z), 0.4f);
                    }
                }
            }
        }

        public static void SetTrial(bool trial)
        {
            Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode = trial;
        }
    }
}
