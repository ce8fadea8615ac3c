// Stand-in for video playback: MonoGame's Video cannot be built or loaded here and its
// VideoPlayer throws NotImplementedException on DesktopGL. fgVideo sits in namespace velralix and
// finds these classes first. A Video is plain data (size and length in seconds) loaded from a
// placeholder XML asset; the player plays it for its length, looping when asked, and its frames
// are blank pictures of the video's size.
using System;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace velralix
{
    public class Video
    {
        public int Width;
        public int Height;
        public float Duration;
    }

    public class VideoPlayer : IDisposable
    {
        Video _video;
        Stopwatch _clock = new Stopwatch();
        Texture2D _frame;

        public bool IsLooped { get; set; }
        public bool IsDisposed { get; private set; }

        public MediaState State
        {
            get
            {
                if (_video != null && !IsLooped && _clock.Elapsed.TotalSeconds >= _video.Duration)
                    _Stop();
                return _clock.IsRunning ? MediaState.Playing : MediaState.Stopped;
            }
        }

        public void Play(Video video)
        {
            if (_video != video && _frame != null)
            {
                _frame.Dispose();
                _frame = null;
            }
            _video = video;
            _clock.Restart();
        }

        void _Stop()
        {
            _clock.Reset();
        }

        public Texture2D GetTexture()
        {
            if (_video == null || !_clock.IsRunning)
                return null;
            if (_frame == null)
            {
                _frame = new Texture2D(fgGame.Get.GraphicsDevice, _video.Width, _video.Height);
                Color[] pixels = new Color[_video.Width * _video.Height];
                for (int i = 0; i < pixels.Length; ++i)
                    pixels[i] = Color.Black;
                _frame.SetData(pixels);
            }
            return _frame;
        }

        public void Dispose()
        {
            _Stop();
            if (_frame != null)
                _frame.Dispose();
            IsDisposed = true;
        }
    }
}
