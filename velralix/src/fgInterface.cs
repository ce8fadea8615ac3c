/*
 * Holds the menu system's shared state: the dialog list, highlight colors, bloom presets, fonts
 * and a SpriteBatch, reached through the static Get once an instance is constructed. OpenDialog
 * wraps a fgMenuDialog in an fgDialogScreen and adds it to the game's ScreenManager, and
 * CloseDialog exits the screens that wrap it. Static helpers fold gamepad, keyboard and mouse
 * input into menu actions such as confirm, back, pause and the four directions. Initialize creates
 * the sprite batch and loads FontButtons, so it must run before the button-drawing helpers.
 * LoadContent registers a debug overlay that inspects menu items under the mouse.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace velralix
{
    public class fgInterface : fgLib
    {
        /// <summary>
        /// Returns the instance stored by the latest constructor call, and null before any is
        /// built.
        /// </summary>
        public static fgInterface Get { get { return _this; } }

        static fgInterface _this = null;

        /// <summary>
        /// IsAnyDialogOpen and GetNbDialogOpen read IsOpen from these entries. OpenDialog does not
        /// add to this list.
        /// </summary>
        public List<fgMenuDialog> Dialogs = new List<fgMenuDialog>();

        public Color SelectedBtnColor  = new Color(40, 210, 100);
        public Color TextHighlightColor = new Color(80, 250, 80);
        public Color TextHighlightColor2 = new Color(200, 100, 100);
        public Color TextHighlightColor3 = new Color(180, 200, 255);
        public Color DefaultColor = Color.White;

        public BloomSettings BloomSettingsOff = new BloomSettings("InterfaceOff", 0, 0.0f, 0.0f, 1.0f, 1.0f, 1.0f);
        public BloomSettings BloomSettingsOn  = new BloomSettings("InterfaceOn", 0, 2.0f, 1.0f, 0.10f, 0.2f, 0.2f);

        SpriteBatch _sprite_batch;

        public ButtonAnimType ButtonAnimType = ButtonAnimType.ADD;

        public SpriteBatch SpriteBatch { get { return _sprite_batch; } }

        public TranslatedTextFromId TranslatedTextFromId;
        public PlaySound PlaySound;
        /// <summary>
        /// fgPlayer.Name uses TranslatedTextFromId when it is set and falls back to plain English
        /// text when it is null.
        /// </summary>
        public GameTextsCallback GameTextsCallback;

        /// <summary>
        /// Registers the new instance as the one Get returns; uo is passed to fgLib unchanged.
        /// </summary>
        public fgInterface(int uo)
            : base(uo)
        {
            _this = this;
        }

        public fgDrawSprite ButtonSprite;
        public fgDrawSprite ButtonSpriteOver;
        public fgDrawSprite ButtonSpriteOverGlow;
        public bool IsInEdition;
        public int ButtonAdditionalShiftY;
        /// <summary>
        /// When true, the Enter and Back keys stop counting as A and B presses; the mouse buttons
        /// still count.
        /// </summary>
        public static bool MouseControl;

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            return;
        }

        /// <summary>
        /// Stops at the first open dialog. An empty list returns false.
        /// </summary>
        public bool IsAnyDialogOpen()
        {
            for (int i = 0; i < Dialogs.Count; i++)
                if (Dialogs[i].IsOpen)
                    return true;
            return false;
        }

        public int GetNbDialogOpen()
        {
            int nb = 0;

            for (int i = 0; i < Dialogs.Count; i++)
                if (Dialogs[i].IsOpen)
                    nb++;

            return nb;
        }

        /// <summary>
        /// Scans the ScreenManager rather than Dialogs, so it also sees dialog screens whose menu
        /// is not in that list.
        /// </summary>
        public bool IsAnyDialogExiting()
        {
            foreach (GameScreen screen in fgGame.Get.ScreenManager.GetScreens()) {
                // continue if not a dialog SCREEN
                fgDialogScreen dialog_screen = screen as fgDialogScreen;
                // The as-cast gives null for screens that are not dialog screens, and those are
                // skipped.
                if (dialog_screen != null)
                    if (dialog_screen.IsExiting)
                        return true;
            }
 
            return false;
        }

        /// <summary>
        /// Each call makes a new screen, so opening the same dialog twice stacks two screens.
        /// CloseDialog exits both.
        /// </summary>
        public fgDialogScreen OpenDialog(fgMenuDialog md, EBGFX ebgfx)
        {
            fgDialogScreen screen = new fgDialogScreen(md, ebgfx);

            fgGame.Get.ScreenManager.AddScreen(screen, null);

            return screen;
        }


        public void DrawButton(Vector2 pos, Buttons button)
        {
            // Uses the FontButtons of the instance that Get returns, which must already be loaded
            // by Initialize.
            fgDebug.Get.DrawText(pos, fgMenuX360Button.ButtonToText(button), Color.White, TextAlignment.Center, Get.FontButtons);
        }

        public void DrawButton(Vector2 pos, Buttons button, TextAlignment ta, float scale, SpriteBatch sb, bool b_call_begin)
        {
            fgDebug.Get.DrawText(pos, fgMenuX360Button.ButtonToText(button), Color.White, ta, scale, FontButtons, sb, b_call_begin);
        }

        public void CloseDialog(fgMenuDialog md, bool immediate)
        {
            // Exits every screen that wraps md and passes immediate through. If none match,
            // nothing happens.
            foreach (GameScreen screen in fgGame.Get.ScreenManager.GetScreens()) {
                if (screen is fgDialogScreen && ((fgDialogScreen)screen).MenuDialog == md) {
                    screen.ExitScreen(immediate);
                }
            }
        }

        public override void Initialize()
        {
            base.Initialize();

            _sprite_batch = new SpriteBatch(GraphicsDevice);

            // DrawText compares fonts against this one to choose centered vertical placement for
            // button glyphs.
            FontButtons = fgGame.Get.Content.Load<SpriteFont>("font/xbox_font");
        }

        protected override void LoadContent()
        {
            base.LoadContent();

            // Makes DebugDraw the overlay for the D1 debug menu.
            fgDebug.Get.AddDebugMenu(Keys.D1, "fgInterface", null, DebugDraw);
        }

        /// <summary>
        /// Prints the properties of each dialog item whose bounding rectangle contains the mouse,
        /// at fixed screen positions x=200, y=10 to 70. If several items overlap the cursor, their
        /// texts are drawn at the same spots.
        /// </summary>
        private void DebugDraw()
        {
            ScreenManager screen_manager  = fgGame.Get.ScreenManager;
            Vector2 pos = fgInput.Get.GetMousePos();

            for (int i = 0; i < screen_manager.GetScreens().Length; i++)
            {
                fgDialogScreen ds = screen_manager.GetScreens()[i] as fgDialogScreen;
                if (ds != null)
                {
                    for (int j = 0; j < ds.MenuDialog.Items.Count; j++)
                    {
                        fgMenuText mt = ds.MenuDialog.Items[j];
                        if (mt.ComputeBoundingRectangle().Contains((int)pos.X, (int)pos.Y))
                        {
                            fgDebug.Get.DrawText(new Microsoft.Xna.Framework.Vector2(200, 10), "Id:" + mt.Id);
                            fgDebug.Get.DrawText(new Microsoft.Xna.Framework.Vector2(200, 20), "Pos:" + mt.Pos.ToString());
                            fgDebug.Get.DrawText(new Microsoft.Xna.Framework.Vector2(200, 30), "GeneratedText: " + mt.GeneratedText);
                            fgDebug.Get.DrawText(new Microsoft.Xna.Framework.Vector2(200, 40), "Visible: " + mt.Visible);
                            fgDebug.Get.DrawText(new Microsoft.Xna.Framework.Vector2(200, 50), "Color: " + mt.Color);
                            fgDebug.Get.DrawText(new Microsoft.Xna.Framework.Vector2(200, 60), "Alignemnt: " + mt.TextAlignment);
                            if (mt is fgMenuButton)
                                fgDebug.Get.DrawText(new Microsoft.Xna.Framework.Vector2(200, 70), "Enabled: " + ((fgMenuButton)mt).Enabled);
                        }
                    }
                }
            }

            return;
        }

        // Fonts
        public SpriteFont FontSmall { get; set; }
        public SpriteFont FontMedium { get; set; }
        public SpriteFont FontLarge { get; set; }
        public SpriteFont FontButtons { get; set; }

        public void DrawText(SpriteBatch sb, SpriteFont font, Vector2 pos, string output, TextAlignment ta, Color c)
        {
            DrawText(sb, font, pos, output, ta, c, 0.0f, 1.0f);
        }
        /// <summary>
        /// Sets the draw origin so that pos acts as an anchor. For a 100x20 string drawn Right with
        /// a non-button font, the origin is (100,20), so the text ends at pos and sits above it.
        /// Center gives (50,10). The button font drawn Left gives (0,10).
        /// </summary>
        public void DrawText(SpriteBatch sb, SpriteFont font, Vector2 pos, string output, TextAlignment ta, Color c, float angle, float scale)
        {
            Vector2 origin = Vector2.Zero;
            Vector2 size = font.MeasureString(output);

            // For other fonts, pos marks the bottom edge of the text. For the button font it marks
            // the vertical middle.
            if (font != FontButtons)
                origin.Y = size.Y;
            else // We decided to put the position at the center for buttons
                origin.Y = (int)(size.Y / 2);

            if (ta == TextAlignment.Right) {
                origin.X = size.X;
            }
            else if (ta == TextAlignment.Center) {
                // Center overrides both axes, so the font choice above does not matter in that
                // case.
                origin.X = (int)(size.X / 2);
                origin.Y = (int)(size.Y / 2);
            }

            // Rotation and scale are applied around the origin, so the anchor stays at pos. The
            // layer depth is fixed at 0.5.
            sb.DrawString(font, output, pos, c, angle, origin, scale, SpriteEffects.None, 0.5f);
        }

        /* a pressed */

        public static bool AIsPressed()
        {
            // Confirm accepts pad A, left mouse, or Enter when MouseControl is off.
            return fgInput.Get.IsButtonPressed(Buttons.A) || (!MouseControl && fgInput.Get.IsKeyPressed(Keys.Enter)) || fgInput.Get.IsMouseButtonPressed(fgInput.EMouseButton.LeftButton);
        }

        public static bool BIsPressed()
        {
            // Back accepts pad B, right mouse, or the Back key when MouseControl is off.
            return fgInput.Get.IsButtonPressed(Buttons.B) || (!MouseControl && fgInput.Get.IsKeyPressed(Keys.Back)) || fgInput.Get.IsMouseButtonPressed(fgInput.EMouseButton.RightButton);
        }

        public static bool XIsPressed()
        {
            return fgInput.Get.IsButtonPressed(Buttons.X) || fgInput.Get.IsKeyPressed(Keys.X);
        }

        public static bool YIsPressed()
        {
            return (fgInput.Get.IsButtonPressed(Buttons.Y) || fgInput.Get.IsKeyPressed(Keys.Y));
        }

        public static bool PauseIsPressed()
        {
            return fgInput.Get.IsKeyPressed(Keys.Escape) || fgInput.Get.IsButtonPressed(Buttons.Start) || fgInput.Get.IsButtonPressed(Buttons.Back);
        }

        public static bool UnPauseIsPressed()
        {
            // Unpausing also accepts every input that counts as B, such as a right click.
            return PauseIsPressed() || BIsPressed();
        }

        public static bool UpIsPressed()
        {
            // Checks the left stick and D-pad together through the combined flags, plus the arrow
            // key.
            return fgInput.Get.IsDirectionPressed(fgInput.EDir.UP, fgInput.EPadItem.LStick | fgInput.EPadItem.DPad)
                || fgInput.Get.IsKeyPressed(Keys.Up);
        }

        public static bool DownIsPressed()
        {
            return fgInput.Get.IsDirectionPressed(fgInput.EDir.DOWN, fgInput.EPadItem.LStick | fgInput.EPadItem.DPad)
                || fgInput.Get.IsKeyPressed(Keys.Down);
        }

        public static bool LeftIsPressed()
        {
            return fgInput.Get.IsDirectionPressed(fgInput.EDir.LEFT, fgInput.EPadItem.LStick | fgInput.EPadItem.DPad)
                || fgInput.Get.IsKeyPressed(Keys.Left);
        }

        public static bool RightIsPressed()
        {
            return fgInput.Get.IsDirectionPressed(fgInput.EDir.RIGHT, fgInput.EPadItem.LStick | fgInput.EPadItem.DPad)
                || fgInput.Get.IsKeyPressed(Keys.Right);
        }

        /* prev and next */

        public static bool UpIsDown()
        {
            // The IsDown variants call IsDirectionDown with no pad-item filter and read no
            // keyboard keys, unlike the IsPressed variants above.
            return fgInput.Get.IsDirectionDown(fgInput.EDir.UP);
        }

        public static bool DownIsDown()
        {
            return fgInput.Get.IsDirectionDown(fgInput.EDir.DOWN);
        }

        public static bool LeftIsDown()
        {
            return fgInput.Get.IsDirectionDown(fgInput.EDir.LEFT);
        }

        public static bool RightIsDown()
        {
            return fgInput.Get.IsDirectionDown(fgInput.EDir.RIGHT);
        }

        public void DrawCursor()
        {
            return;
    
        }

        /// <summary>
        /// Ignores every argument and returns an empty string.
        /// </summary>
        public string EmptyGameTextsCallback(fgMenuDialog dialog, fgMenuText text, SpriteBatch sb, Vector2 pos_dlg, byte alpha)
        {
            return "";
        }
    }
}
