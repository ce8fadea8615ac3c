using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace velralix
{
    /// <summary>
    /// The values of one bloom look. BloomThreshold keeps the parts brighter than it, BlurAmount
    /// spreads them in pixels, and the intensities weigh the glow and the picture under it.
    /// </summary>
    public class BloomSettings
    {
        public string Name;
        public float BloomThreshold;
        public float BlurAmount;
        public float BloomIntensity;
        public float BaseIntensity;
        public float BloomSaturation;
        public float BaseSaturation;

        public BloomSettings(string name, float bloomThreshold, float blurAmount, float bloomIntensity, float baseIntensity, float bloomSaturation, float baseSaturation)
        {
            Name = name;
            BloomThreshold = bloomThreshold;
            BlurAmount = blurAmount;
            BloomIntensity = bloomIntensity;
            BaseIntensity = baseIntensity;
            BloomSaturation = bloomSaturation;
            BaseSaturation = baseSaturation;
        }

        public static BloomSettings[] PresetSettings =
        {
            new BloomSettings("Glow", 0.3f, 4f, 1.2f, 1f, 1f, 1f),
            new BloomSettings("Haze", 0f, 3f, 0.8f, 1f, 1f, 1f),
            new BloomSettings("Dim", 0.1f, 6f, 1.5f, 0.4f, 1f, 1f),
        };

        public BloomSettings Copy()
        {
            return (BloomSettings)MemberwiseClone();
        }

        /// <summary>
        /// t = 0 gives a, t = 1 gives b; the name is b's.
        /// </summary>
        public static BloomSettings Interpolate(float t, BloomSettings a, BloomSettings b)
        {
            return new BloomSettings(b.Name,
                MathHelper.Lerp(a.BloomThreshold, b.BloomThreshold, t),
                MathHelper.Lerp(a.BlurAmount, b.BlurAmount, t),
                MathHelper.Lerp(a.BloomIntensity, b.BloomIntensity, t),
                MathHelper.Lerp(a.BaseIntensity, b.BaseIntensity, t),
                MathHelper.Lerp(a.BloomSaturation, b.BloomSaturation, t),
                MathHelper.Lerp(a.BaseSaturation, b.BaseSaturation, t));
        }
    }

    /// <summary>
    /// Bloom of fgDraw's back buffer without effect files: the bright part is kept by subtracting
    /// the threshold with a blend state, blurred at a quarter of the size by summing shifted
    /// copies, then added over the picture drawn into the other back buffer. The saturation
    /// values are kept but not applied, which needs a pixel shader.
    /// </summary>
    public class BloomComponent
    {
        static BloomComponent _this;
        public static BloomComponent Get { get { return _this; } }

        const int BLUR_TAPS = 7;

        public BloomSettings Settings { get; set; }

        RenderTarget2D _bright;
        RenderTarget2D _blur_a;
        RenderTarget2D _blur_b;
        BlendState _subtract = new BlendState
        {
            ColorBlendFunction = BlendFunction.ReverseSubtract,
            ColorSourceBlend = Blend.One,
            ColorDestinationBlend = Blend.One,
            AlphaSourceBlend = Blend.Zero,
            AlphaDestinationBlend = Blend.One,
        };

        public BloomComponent()
        {
            _this = this;
            Settings = BloomSettings.PresetSettings[0];
        }

        public void LoadContent()
        {
            GraphicsDevice device = fgGame.Get.GraphicsDevice;
            int w = device.PresentationParameters.BackBufferWidth;
            int h = device.PresentationParameters.BackBufferHeight;
            _bright = new RenderTarget2D(device, w / 2, h / 2);
            _blur_a = new RenderTarget2D(device, w / 4, h / 4);
            _blur_b = new RenderTarget2D(device, w / 4, h / 4);
        }

        /// <summary>
        /// Blooms what fgDraw's back buffer holds and writes the result into target, or when
        /// target is null into fgDraw's other back buffer, which becomes the current one.
        /// </summary>
        public void Draw(float delta_time, RenderTarget2D target)
        {
            RenderTarget2D scene = fgDraw.Get.BackBuffer;
            if (scene == null || _bright == null)
                return;

            GraphicsDevice device = fgGame.Get.GraphicsDevice;
            SpriteBatch sb = fgGame.Get.SpriteBatch;
            BloomSettings s = Settings;

            // bright part: half size copy, less the threshold
            device.SetRenderTarget(_bright);
            sb.Begin(SpriteSortMode.Deferred, BlendState.Opaque, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone);
            sb.Draw(scene, _bright.Bounds, Color.White);
            sb.End();
            sb.Begin(SpriteSortMode.Deferred, _subtract);
            sb.Draw(fgDraw.Get.BlankTexture, _bright.Bounds, new Color(s.BloomThreshold, s.BloomThreshold, s.BloomThreshold, 1f));
            sb.End();

            // quarter size, blurred across then down
            device.SetRenderTarget(_blur_a);
            sb.Begin(SpriteSortMode.Deferred, BlendState.Opaque, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone);
            sb.Draw(_bright, _blur_a.Bounds, Color.White);
            sb.End();
            _Blur(device, sb, _blur_a, _blur_b, new Vector2(1, 0), s.BlurAmount);
            _Blur(device, sb, _blur_b, _blur_a, new Vector2(0, 1), s.BlurAmount);

            // picture, then the glow over it
            if (target == null)
            {
                fgDraw.Get.SwapBackBuffer();
                target = fgDraw.Get.BackBuffer;
            }
            device.SetRenderTarget(target);
            sb.Begin(SpriteSortMode.Deferred, BlendState.Opaque);
            sb.Draw(scene, target.Bounds, new Color(s.BaseIntensity, s.BaseIntensity, s.BaseIntensity, 1f));
            sb.End();
            // the kept part runs from 0 to 1 - threshold, so it is scaled back up to 1
            float intensity = s.BloomIntensity / Math.Max(0.05f, 1f - s.BloomThreshold);
            sb.Begin(SpriteSortMode.Deferred, BlendState.Additive, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone);
            for (; intensity > 0; intensity -= 1f)
                sb.Draw(_blur_a, target.Bounds, Color.White * Math.Min(1f, intensity));
            sb.End();

            device.Viewport = Resolution.Viewport;
        }

        /// <summary>
        /// Sums BLUR_TAPS copies of src shifted along dir over +-amount pixels, weighted by a bell
        /// curve whose weights add up to one.
        /// </summary>
        void _Blur(GraphicsDevice device, SpriteBatch sb, RenderTarget2D src, RenderTarget2D dst, Vector2 dir, float amount)
        {
            float[] weights = new float[BLUR_TAPS];
            float total = 0;
            for (int i = 0; i < BLUR_TAPS; ++i)
            {
                float x = (i - BLUR_TAPS / 2) / (BLUR_TAPS / 2f);
                weights[i] = (float)Math.Exp(-2f * x * x);
                total += weights[i];
            }

            device.SetRenderTarget(dst);
            device.Clear(Color.Transparent);
            sb.Begin(SpriteSortMode.Deferred, BlendState.Additive, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone);
            for (int i = 0; i < BLUR_TAPS; ++i)
            {
                Vector2 offset = dir * amount * (i - BLUR_TAPS / 2) / (BLUR_TAPS / 2f);
                sb.Draw(src, offset, Color.White * (weights[i] / total));
            }
            sb.End();
        }
    }
}
