using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace velralix
{
    /// <summary>
    /// Horizontal anchoring of a text on its position.
    /// </summary>
    public enum TextAlignment
    {
        Left,
        Center,
        Right
    }

    /// <summary>
    /// The fonts held by fgInterface; fgMenuText.GetFont picks one by this value.
    /// </summary>
    public enum EFont
    {
        Small,
        Medium,
        Large,
        Buttons
    }

    /// <summary>
    /// Background effect drawn behind a dialog screen while it is shown.
    /// </summary>
    public enum EBGFX
    {
        None,
        BLOOM,
        FADE
    }

    /// <summary>
    /// How a focused button's highlight sprite is combined with its normal sprite.
    /// </summary>
    public enum ButtonAnimType
    {
        ADD
    }

    public delegate string TranslatedTextFromId(string id);
    public delegate SoundEffectInstance PlaySound(string name);
    public delegate string GameTextsCallback(fgMenuDialog dialog, fgMenuText text, SpriteBatch sb, Vector2 pos_dlg, byte alpha);
    /// <summary>
    /// Returns true when the message was handled.
    /// </summary>
    public delegate bool fgUIMessageCbk(fgMenuDialog sender, string message);
    public delegate void fgMenuDialogDrawCbk(fgMenuDialog md, SpriteBatch sb, Vector2 pos, byte alpha);
    public delegate fgMenuButton fgMenuDialogFocusCbk(fgMenuDialog md, fgMenuButton hovered);
    /// <summary>
    /// Receives the object read from the save file, or null when there was none.
    /// </summary>
    public delegate void LoadedCbk(object loaded);

    public static class fgStringBuilderExtensions
    {
        /// <summary>
        /// Appends the formatted values to the builder, which keeps its own capacity.
        /// </summary>
        public static StringBuilder ConcatFormat<A>(this StringBuilder sb, string format, A a) where A : IConvertible
        {
            return sb.AppendFormat(format, a);
        }

        public static StringBuilder ConcatFormat<A, B>(this StringBuilder sb, string format, A a, B b) where A : IConvertible where B : IConvertible
        {
            return sb.AppendFormat(format, a, b);
        }

        public static StringBuilder ConcatFormat<A, B, C>(this StringBuilder sb, string format, A a, B b, C c) where A : IConvertible where B : IConvertible where C : IConvertible
        {
            return sb.AppendFormat(format, a, b, c);
        }
    }
}
