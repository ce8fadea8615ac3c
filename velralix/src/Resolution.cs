using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace velralix
{
    /// <summary>
    /// The game draws on a virtual screen (1280x720) that is scaled into the real back buffer,
    /// keeping its aspect ratio with black bars where the shapes differ.
    /// </summary>
    public static class Resolution
    {
        static GraphicsDeviceManager _device;
        static int _width = 1280;
        static int _height = 720;
        static int _virtual_width = fgGame.ScreenWidth;
        static int _virtual_height = fgGame.ScreenHeight;

        public static void Init(ref GraphicsDeviceManager device)
        {
            _device = device;
        }

        public static void SetVirtualResolution(int width, int height)
        {
            _virtual_width = width;
            _virtual_height = height;
        }

        public static void SetResolution(int width, int height, bool fullScreen)
        {
            _width = width;
            _height = height;
            _device.PreferredBackBufferWidth = width;
            _device.PreferredBackBufferHeight = height;
            _device.IsFullScreen = fullScreen;
            if (_device.GraphicsDevice != null)
                _device.ApplyChanges();
        }

        public static int RealWidth { get { return _device.GraphicsDevice != null ? _device.GraphicsDevice.PresentationParameters.BackBufferWidth : _width; } }
        public static int RealHeight { get { return _device.GraphicsDevice != null ? _device.GraphicsDevice.PresentationParameters.BackBufferHeight : _height; } }
        public static bool FullScreen { get { return _device.IsFullScreen; } }

        public static void ToggleFullscreen()
        {
            SetResolution(_width, _height, !_device.IsFullScreen);
        }

        /// <summary>
        /// The largest area of the back buffer with the virtual aspect ratio, centred.
        /// </summary>
        public static Viewport Viewport
        {
            get
            {
                float ratio = (float)_virtual_width / _virtual_height;
                int width = RealWidth;
                int height = (int)(width / ratio + 0.5f);
                if (height > RealHeight)
                {
                    height = RealHeight;
                    width = (int)(height * ratio + 0.5f);
                }
                return new Viewport((RealWidth - width) / 2, (RealHeight - height) / 2, width, height);
            }
        }

        /// <summary>
        /// Scales virtual coordinates to the viewport; draws using it must run with Viewport set.
        /// </summary>
        public static Matrix GetTransformationMatrix()
        {
            Viewport vp = Viewport;
            return Matrix.CreateScale((float)vp.Width / _virtual_width, (float)vp.Height / _virtual_height, 1f);
        }

        public static void ClearScreenAndSetViewport()
        {
            GraphicsDevice device = _device.GraphicsDevice;
            device.Viewport = new Viewport(0, 0, RealWidth, RealHeight);
            device.Clear(Color.Black);
            device.Viewport = Viewport;
        }
    }
}
