using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using valdaria;
using velralix;
using Xunit;

namespace tests
{
    /// <summary>
    /// Throws on its first update, so Program.Run's crash handling takes over and shows its crash
    /// screen.
    /// </summary>
    public class CrashingGame : Game1
    {
        protected override void Update(GameTime gameTime)
        {
            throw new InvalidOperationException("crash in the test");
        }
    }

    public class FrameworkTests
    {
        /// <summary>
        /// Returns the live list, not a copy, so counts taken before and after a frame show what
        /// that frame added or removed.
        /// </summary>
        static List<SoundEffectInstance> SoundsPlaying()
        {
            return (List<SoundEffectInstance>)typeof(fgAudio).GetField("_playing", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(fgAudio.Get);
        }

        /// <summary>
        /// Copies one rectangle of the back buffer, row by row; a 1x1 rectangle gives one element.
        /// </summary>
        static Color[] Pixels(Rectangle r)
        {
            Color[] c = new Color[r.Width * r.Height];
            fgDraw.Get.BackBuffer.GetData(0, r, c, 0, c.Length);
            return c;
        }

        static Color Pixel(int x, int y)
        {
            return Pixels(new Rectangle(x, y, 1, 1))[0];
        }

        /// <summary>
        /// Null when no screen shows the dialog; SingleOrDefault throws if two do.
        /// </summary>
        static fgDialogScreen Screen(fgMenuDialog dialog)
        {
            return fgGame.Get.ScreenManager.GetScreens().OfType<fgDialogScreen>().SingleOrDefault(s => s.MenuDialog == dialog);
        }

        [Fact]
        public void ACrashShowsTheCrashScreenWithTheExceptionAndVersion()
        {
            // Restarts sound that an earlier test's disposed game may have shut down.
            Play.StartSound();
            string shown = null;
            // Program.Run blocks this thread until the crash screen closes, so a second thread
            // reads the message and then holds Enter to leave.
            Thread leave = new Thread(() =>
            {
                while (!GamerServicesDispatcher.IsInitialized)
                    Thread.Sleep(20);
                Game crash = (Game)typeof(Game).GetProperty("Instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                // The running game is read as an ExceptionGame, the crash screen, and its message
                // text is kept for the asserts.
                shown = (string)typeof(ExceptionGame).GetField("exception_string", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(crash);
                Thread.Sleep(300);
                ((List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Add(Keys.Enter);
            });
            leave.Start();

            MethodInfo run = typeof(Game1).Assembly.GetType("valdaria.Program").GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Static);
            // Run is private and generic; invoking it with CrashingGame makes it start that game
            // instead of Game1.
            run.MakeGenericMethod(typeof(CrashingGame)).Invoke(null, null);
            leave.Join();

            Assert.Contains("crash in the test", shown);
            Assert.EndsWith("Version:2", shown);
        }

        [Fact]
        public void TheDebugOverlayFullScreenToggleAndCheatCodeAnswerTheirKeys()
        {
            using (Play play = new Play())
            {
                bool drawn = false;
                // The callback sets drawn, so it only shows whether the overlay drew this menu on
                // a frame.
                fgDebug.Get.AddDebugMenu(Keys.F6, "test", null, () => drawn = true, true);
                play.Frame();
                // The overlay is off after startup, so one frame does not draw the menu.
                Assert.False(drawn);
                play.Press(Keys.OemQuotes);
                Assert.True(fgDebug.Get.DebugMenusEnable);
                Assert.True(drawn);
                // Switches the test menu off so it does not draw during the keys that follow.
                fgDebug.Get.DebugMenus.Single(m => m.Key == Keys.F6).Active = false;
                play.Press(Keys.D1);
                Assert.True(fgDebug.Get.DebugMenus.Single(m => m.Key == Keys.D1).Active);
                play.Press(Keys.S);
                Assert.False(fgDebug.Get.DebugMenus.Single(m => m.Key == Keys.S).Active);
                // The menu under S stays off after this Back and is switched back on by the next
                // S.
                play.Press(Keys.Back);
                play.Press(Keys.S);
                Assert.True(fgDebug.Get.DebugMenus.Single(m => m.Key == Keys.S).Active);
                play.Press(Keys.OemQuotes);
                Assert.False(fgDebug.Get.DebugMenusEnable);

                // a button off the code (Y) restarts it, then the seven stick clicks toggle cheats,
                // which the menu tells at (100,100)
                Rectangle cheat_text = new Rectangle(100, 92, 120, 16);
                // Taken before any cheat is on, to compare against once the code turns cheats off
                // again.
                Color[] menu = Pixels(cheat_text);
                Keys[] code = { Keys.Y, Keys.Q, Keys.E, Keys.Q, Keys.E, Keys.Q, Keys.Q, Keys.Q };
                // Y plus the first six stick clicks (Q and E are the left and right stick clicks)
                // leave the code one click short.
                foreach (Keys k in code.Take(7))
                    play.Press(k);
                Assert.False(Globals.Cheat);
                play.Press(Keys.Q);
                Assert.True(Globals.Cheat);
                Assert.NotEqual(menu, Pixels(cheat_text));
                // The whole code a second time turns cheats back off and restores the menu's
                // pixels exactly.
                foreach (Keys k in code)
                    play.Press(k);
                Assert.False(Globals.Cheat);
                Assert.Equal(menu, Pixels(cheat_text));

                bool full = Resolution.FullScreen;
                // Alt+Enter toggles full screen; the second toggle returns to the starting mode.
                play.WithHeld(Keys.LeftAlt, () => play.Press(Keys.Enter));
                Assert.NotEqual(full, Resolution.FullScreen);
                play.WithHeld(Keys.LeftAlt, () => play.Press(Keys.Enter));
                Assert.Equal(full, Resolution.FullScreen);
            }
        }

        [Fact]
        public void DialogsSlideInAndOutAndDarkenWhatIsBehind()
        {
            using (Play play = new Play())
            {
                // A pixel near the bottom of the screen, outside where the options dialog is
                // drawn.
                Color before = Pixel(100, 680);
                play.Choose("MainMenu", "options");
                fgDialogScreen screen = Screen(play.Open("options"));
                // The press's two frames leave the slide partway done, neither at 0 nor at 1.
                Assert.InRange(screen.TransitionPosition, 0.01f, 0.99f);
                Assert.Equal(1, screen.TransitionDirection);
                play.Advance(0.4f);
                Assert.Equal(0f, screen.TransitionPosition);
                Assert.Equal(255, screen.TransitionAlpha);
                Color after = Pixel(100, 680);
                // Once fully in, the darkening cuts green and blue below a third of what they
                // were.
                Assert.True(after.G < before.G / 3 && after.B < before.B / 3);

                // B is the pad's B button on the keyboard pad, which closes the dialog.
                play.Press(Keys.B);
                Assert.True(screen.IsExiting);
                Assert.Equal(-1, screen.TransitionDirection);
                Assert.InRange(screen.TransitionPosition, 0.01f, 0.99f);
                // An exiting screen stays listed until its slide out ends.
                Assert.Contains(screen, fgGame.Get.ScreenManager.GetScreens());
                play.Advance(0.4f);
                Assert.DoesNotContain(screen, fgGame.Get.ScreenManager.GetScreens());
                // After the slide out the pixel is exactly as before, so no darkening is left.
                Assert.Equal(before, Pixel(100, 680));

                // the rankings dialog opens over a bloom that ends on the interface's settings
                play.Choose("MainMenu", "rankings");
                play.Until(() => play.Open("Rankings") != null);
                play.Advance(0.4f);
                // Compared to three decimals because the bloom eases toward the interface's
                // settings.
                Assert.Equal(fgInterface.Get.BloomSettingsOn.BaseIntensity, BloomComponent.Get.Settings.BaseIntensity, 3);
            }
        }

        [Fact]
        public void MenuSoundsPlayThroughTheAudioComponentAtTheSoundVolume()
        {
            using (Play play = new Play())
            {
                int before = SoundsPlaying().Count;
                // Moving focus plays one menu sound, which adds one instance to the list.
                play.Press(Keys.Down);
                Assert.Equal(before + 1, SoundsPlaying().Count);
                Assert.Equal(0.9f, SoundsPlaying().Last().Volume, 3);
                // Sounds play in real time while game time is held, so the test sleeps in real
                // time before a frame removes the finished instance.
                Thread.Sleep(400);
                play.Frame();
                Assert.Empty(SoundsPlaying());

                // A negative SFX volume means no instance is created at all.
                play.Game.Save.SFXVolume = -1;
                play.Press(Keys.Down);
                Assert.Empty(SoundsPlaying());
            }
        }

        [Fact]
        public void KeysArePressedOnTheirFirstFrameOnlyAndReleasedOnTheFrameTheyGoUp()
        {
            using (Play play = new Play())
            {
                List<Keys> keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                // Calling fgInput's Update directly with a 1/60 s frame bypasses the game loop, so
                // each call takes exactly one keyboard sample.
                GameTime frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60f));
                keys.Add(Keys.F5);
                fgInput.Get.Update(frame);
                // Pressed holds only on the first sample with the key down; on the second it is
                // just down.
                Assert.True(fgInput.Get.IsKeyPressed(Keys.F5));
                fgInput.Get.Update(frame);
                Assert.False(fgInput.Get.IsKeyPressed(Keys.F5));
                Assert.True(fgInput.Get.IsKeyDown(Keys.F5));
                keys.Remove(Keys.F5);
                fgInput.Get.Update(frame);
                // Released holds on the first sample with the key up and is gone on the next.
                Assert.True(fgInput.Get.IsKeyReleased(Keys.F5));
                Assert.False(fgInput.Get.IsKeyDown(Keys.F5));
                fgInput.Get.Update(frame);
                Assert.False(fgInput.Get.IsKeyReleased(Keys.F5));
            }
        }

        [Fact]
        public void MenuTextsAreBuiltFromVariablesParametersStringsAndColourCodes()
        {
            using (Play play = new Play())
            {
                List<fgTextVariables> vars = new List<fgTextVariables> { new fgTextVariables("m_x", "exact"), new fgTextVariables("LevelX0", "7") };
                // Each call builds a text at (100,100) from the id and resolves it against vars.
                fgMenuText Make(string id, bool no_err = false)
                {
                    fgMenuText t = new fgMenuText(id, new Vector2(100, 100), TextAlignment.Left);
                    t.GenerateText(vars, no_err);
                    return t;
                }

                Assert.Equal("exact", Make("m_x").GeneratedText);
                // LevelX resolves to "Level {0}", and its {0} is filled from the variable LevelX0
                // (7).
                Assert.Equal("Level 7", Make("LevelX").GeneratedText);
                fgMenuText no_vars = new fgMenuText("LevelX", Vector2.Zero, TextAlignment.Left);
                no_vars.GenerateText(null, false);
                Assert.Equal("Level {0}", no_vars.GeneratedText);
                // A leading § makes the id literal text, not a key to look up.
                Assert.Equal("as is", Make("§as is").GeneratedText);
                // An unknown key shows as [ERR] plus the key unless errors are silenced, which
                // gives an empty text.
                Assert.Equal("[ERR]NoSuchKey", Make("NoSuchKey").GeneratedText);
                Assert.Equal("", Make("NoSuchKey", true).GeneratedText);

                // Each § code starts a new part: §CX switches to the highlight colour, a bare §
                // back to white, and §# with six hex digits to that colour, so FF8000 gives
                // (255,128,0).
                fgMenuText coloured = Make("§a §CX b§ c§#FF8000d§");
                List<fgMenuText> parts = (List<fgMenuText>)typeof(fgMenuText).GetField("_colored_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(coloured);
                Assert.Equal(new[] { "a ", " b", " c", "d" }, parts.Select(p => p.GeneratedText));
                Assert.Equal(new[] { Color.White, fgInterface.Get.TextHighlightColor, Color.White, new Color(255, 128, 0) }, parts.Select(p => p.Color));
                // Each coloured part is placed after the previous one along the same line.
                Assert.True(parts[1].Pos.X > parts[0].Pos.X && parts[3].Pos.X > parts[2].Pos.X);
            }
        }

        [Fact]
        public void DialogFocusMovesToTheNeighbourInTheDirectionSkippingDisabledButtons()
        {
            using (Play play = new Play())
            {
                fgMenuDialog d = new fgMenuDialog("focus");
                d.Items.Add(new fgMenuButton("Play", new Vector2(640, 200), "top"));
                d.Items.Add(new fgMenuButton("Options", new Vector2(640, 300), "middle"));
                d.Items.Add(new fgMenuButton("Quit", new Vector2(640, 400), "bottom"));
                d.LoadContent();
                List<string> sent = new List<string>();
                // The handler records each message sent, so the asserts can check the A press
                // confirmed exactly once.
                d.Open((sender, m) => { sent.Add(m); return true; }, EBGFX.None);

                Assert.Equal("top", d.FocusedButton.MessageConfirm);
                play.Press(Keys.Down);
                Assert.Equal("middle", d.FocusedButton.MessageConfirm);
                d.FindButtonByMessage("bottom").Enabled = false;
                play.Press(Keys.Down);
                // With the bottom button disabled, Down from the middle skips it and wraps round
                // to the top.
                Assert.Equal("top", d.FocusedButton.MessageConfirm);
                play.Press(Keys.Up);
                // Up from the top wraps to the bottom, skips it as disabled and lands on the
                // middle.
                Assert.Equal("middle", d.FocusedButton.MessageConfirm);
                play.Press(Keys.A);
                Assert.Equal(new[] { "middle" }, sent);
                d.Close(true);

                // side by side buttons: left and right move along the row, up and down no longer wrap
                fgMenuDialog row = new fgMenuDialog("row");
                // The § labels keep "<" and ">" as literal text.
                row.Items.Add(new fgMenuButton("§<", new Vector2(300, 200), "left"));
                row.Items.Add(new fgMenuButton("§>", new Vector2(900, 200), "right"));
                row.Items.Add(new fgMenuButton("Back", new Vector2(900, 400), "back"));
                row.LoadContent();
                row.Open((sender, m) => true, EBGFX.None);
                play.Press(Keys.Right);
                Assert.Equal("right", row.FocusedButton.MessageConfirm);
                play.Press(Keys.Down);
                Assert.Equal("back", row.FocusedButton.MessageConfirm);
                play.Press(Keys.Down);
                // Nothing lies below Back, and in this layout Down does not wrap, so focus stays
                // on Back.
                Assert.Equal("back", row.FocusedButton.MessageConfirm);
                row.Close(true);
            }
        }
    }
}
