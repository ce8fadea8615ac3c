/*
 * Plays one video clip at a time into a screen rectangle. PlayVideo loads the clip, Update starts
 * it on the shared VideoPlayer once the player is stopped, and PostDraw draws the current frame.
 * StopVideo halts playback by replacing the player with a new one.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Threading;

namespace velralix
{
	public class fgVideo : fgLib
	{
		private static fgVideo _p_this = null;
		public static fgVideo Get { get { return _p_this; } }

		private VideoPlayer _player = null;
		private Video _video = null;

		private bool _loop;
		
		private Rectangle _rect;

		public fgVideo(int uo) :
			base (uo)
		{
			_p_this = this;
		}

		protected override void LoadContent()
		{
			base.LoadContent();
			// The player exists only after LoadContent, and StopVideo, Update and PostDraw all
			// depend on that.
			_player = new VideoPlayer();
		}

		public void PlayVideo(string video, Rectangle rectangle, bool loop)
		{
			if (_video != null)
				StopVideo();
			_rect = rectangle;
			_video = fgGame.Get.Content.Load<Video>(video);
			_loop = loop;
		}
		
		public void StopVideo()
		{
			// Does nothing when the player is already stopped, and _video is then left as it is.
			if (_player.State != MediaState.Stopped)
			{
				_player.Dispose();
				// wait for disposal
				while (!_player.IsDisposed)
					Thread.Sleep(100);
				_player = new VideoPlayer();
				_video = null;
			}
		}
		
		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
			// Stopped with a clip set means playback is started. A clip that does not loop is
			// then let go, so it plays once.
			if (_player.State == MediaState.Stopped && _video != null)
			{
				_player.IsLooped = _loop;
				_player.Play(_video);
				if (!_loop)
					_video = null;
			}			
		}
		
		public override void PostDraw(float delta_time)
		{
			base.PostDraw(delta_time);
			Texture2D texture = null;

			// GetTexture may give null before a frame exists. Each frame is stretched to _rect,
			// untinted, in its own Begin/End batch.
			if (_player.State != MediaState.Stopped)
			{
	        	texture = _player.GetTexture();
		        if (texture != null)
		        {
		        	SpriteBatch batch = fgGame.Get.SpriteBatch;
					batch.Begin();
					batch.Draw(texture, _rect, Color.White);
					batch.End();
		        }
					
			}
		}
	}
}
