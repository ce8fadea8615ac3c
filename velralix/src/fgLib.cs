/*
 * A frame profiler that draws nested timings as coloured bars. fgProfile is a singleton component
 * that holds named ProfInfo timers. BeginProf fetches or creates the timer for a name and starts
 * it, recording its nesting depth through the shared CurDepth counter. The caller's EndProf on
 * that timer decrements CurDepth and folds the times into smoothed averages. ProfileDraw runs once
 * per frame: it stops the shared stopwatch, draws each timer whose smoothed duration exceeds half
 * a millisecond as a bar placed by start time and depth, then resets every timer. Begin and end
 * calls must pair up so that CurDepth returns to its starting value.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;
using System.Threading;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace velralix
{
	public class ProfInfo
	{
		/// <summary>
		/// Raw start and end in milliseconds on the shared stopwatch, which restarts from zero at
		/// the first Start after each ProfileDraw, so they are offsets into the frame.
		/// </summary>
		public float _frame_start_ms;
		public float _frame_end_ms;
		/// <summary>
		/// Exponential averages that weight each new sample by 0.05 and start at zero, so they
		/// climb toward the real value over the first frames.
		/// </summary>
		public float _smooth_frame_start_ms;
		public float _smooth_frame_end_ms;
		/// <summary>
		/// Nesting level captured at Start; ProfileDraw uses it as the bar's row.
		/// </summary>
		public int _depth;
		public string ThreadName = "";

		public ProfInfo()
		{
			Reset();
		}
		public void Reset()
		{
			// A start of -1 marks a timer as not run since the last draw; ProfileDraw skips such
			// timers.
			_frame_start_ms = -1;
			_frame_end_ms = 0;
		}
		public bool IsReset { get { return _frame_start_ms < 0; } }
		public void Start()
		{
			this._depth = fgProfile.Get.CurDepth;
			fgProfile.Get.CurDepth++;
			// ProfileDraw stops the stopwatch every frame, so the first Start after a draw resets
			// it and times are measured from that point.
			if (!fgProfile.Get.Stopwatch.IsRunning)
			{
				fgProfile.Get.Stopwatch.Reset();
				fgProfile.Get.Stopwatch.Start();
			}

			// Ticks to milliseconds, e.g. 30,000 ticks at a frequency of 10,000,000 gives 3 ms.
			this._frame_start_ms = (fgProfile.Get.Stopwatch.ElapsedTicks / (float)System.Diagnostics.Stopwatch.Frequency) * 1000.0f;
		}

		public void EndProf()
		{
			// While disabled, BeginProf hands back the dummy without starting it, so skipping here
			// leaves CurDepth balanced.
			if (!fgProfile.Get.Enabled)
				return;
			fgProfile.Get.CurDepth--;
			this._frame_end_ms = (fgProfile.Get.Stopwatch.ElapsedTicks / (float)System.Diagnostics.Stopwatch.Frequency) * 1000.0f;

			// Example: smoothed value 10 and sample 12 give 0.95*10 + 0.05*12 = 10.1.
			_smooth_frame_start_ms = 0.95f * _smooth_frame_start_ms + (1f - 0.95f) * _frame_start_ms;
			_smooth_frame_end_ms = 0.95f * _smooth_frame_end_ms + (1f - 0.95f) * _frame_end_ms;
		}
	}

	/// <summary>
	/// Base component bound to fgGame.Get; one value sets both update and draw order.
	/// </summary>
	public class fgLib : Microsoft.Xna.Framework.DrawableGameComponent
	{
		public fgLib(int uo)
			: base(fgGame.Get)
		{
			this.UpdateOrder = this.DrawOrder = uo;
		}

		/// <summary>
		/// Hook for work after drawing; empty by default.
		/// </summary>
		public virtual void PostDraw(float delta_time) { }
	}

	public class fgProfile : fgLib
	{
		/// <summary>
		/// Singleton set by the constructor. The last instance constructed wins, and Get returns
		/// null before any instance exists.
		/// </summary>
		private static fgProfile _this;

		public static fgProfile Get
		{
			get { return _this; }
		}

		public Dictionary<string, ProfInfo> Dict = new Dictionary<string, ProfInfo>(64);

		public int CurDepth;

		/// <summary>
		/// Light draws thin 2-pixel bars at half opacity and skips the background panel and the
		/// magenta 60 fps line.
		/// </summary>
		public bool Light = true;

		public System.Diagnostics.Stopwatch Stopwatch = new System.Diagnostics.Stopwatch();
		System.Diagnostics.Stopwatch TotalStopwatch = new System.Diagnostics.Stopwatch();
		ProfInfo _dummy_pi = new ProfInfo();

		/// <summary>
		/// Number of milliseconds that the full screen width stands for when bars are mapped to
		/// pixels.
		/// </summary>
		public float ScreenWidth = 22.222222f;
		/// <summary>
		/// Smoothed frame time in milliseconds, drawn as the top bar.
		/// </summary>
		float this_frame_time = 0.1f;
		public fgProfile(int uo)
			: base(uo)
		{
			_this = this;
			// Starts disabled, so BeginProf returns the shared dummy until the component is
			// enabled.
			this.Enabled = false;
		}

		#region acces

		/// <summary>
		/// Reuses the entry already stored under the name. The thread name is therefore recorded
		/// only when the entry is first created, and beginning the same name twice in a frame
		/// overwrites its start.
		/// </summary>
		public ProfInfo BeginProf(string name)
		{
			if (Get.Enabled)
			{
				ProfInfo pi = new ProfInfo();
				bool br = false;

				pi.ThreadName = Thread.CurrentThread.Name;

				do
				{
					if (Dict.ContainsKey(name))
					{
						pi = Dict[name];
					}
					else
					{
						Dict.Add(name, pi);
						br = false;
					}
				} while (br == true);
				pi.Start();
				return pi;
			}
			else
			{
				return _dummy_pi;
			}
		}

		#endregion

		#region drawing methods
		public void ProfileDraw(float delta_time)
		{
			if (!Enabled)
				return;

			// Ends timing for this frame; the next ProfInfo.Start restarts the stopwatch from
			// zero.
			Stopwatch.Stop();

			if (TotalStopwatch.IsRunning)
			{
				TotalStopwatch.Stop();
				// Smoothed with weight 0.05 from the profile stopwatch's elapsed time, i.e. from
				// the frame's first Start up to this draw.
				this_frame_time = this_frame_time * 0.95f + 0.05f * (Get.Stopwatch.ElapsedTicks / (float)System.Diagnostics.Stopwatch.Frequency) * 1000.0f;
			}

			TotalStopwatch.Start();
			float sw = Get.ScreenWidth;
			int sixty_fps_Line = (int)fgMath.Lerp(16.666666f, 0.0f, sw, 0, fgGame.ScreenSize.Width);


			int lineHeight = (Light) ? 2 : 13;
			int lineSpace = 1;
			int XLeftPos = 600;



			if (Enabled)
			{
				/// affichage du profiling
				int current_cpt = 0;
				int cpt = 0;
				int YTopPos = 400;
				int YBasePos = 100;
				int YSpace = 10;
				int displayed = 0; // number of lines displayed
				foreach (KeyValuePair<string, ProfInfo> item in this.Dict)
				{
					ProfInfo pi = item.Value;
					// This count is used only to size the background panel in non-light mode.
					if (!pi.IsReset && (pi._smooth_frame_end_ms - pi._smooth_frame_start_ms) > 0.5f)
					{
						displayed++;
					}
				}
				if (!Light)
				{
					fgDebug.Get.DrawFillRectangle(new Rectangle(XLeftPos, YTopPos, 450, displayed * YSpace), Color.White, false);
				}
				foreach (KeyValuePair<string, ProfInfo> item in this.Dict)
				{
					ProfInfo pi = item.Value;
					cpt++;
					// Timers shorter than half a millisecond on average are not drawn, but they
					// are still reset below.
					if (pi._smooth_frame_end_ms - pi._smooth_frame_start_ms > 0.5f)
					{
						string name = item.Key;
						if (pi.ThreadName != null)
							name = pi.ThreadName + name;
						if (pi.IsReset)
						{
							continue;
						}
						// Colour depends on the entry's position in the dictionary enumeration,
						// not on its name.
						Color color = fgGenerics.GetColor(cpt);

						int tpos = current_cpt * YSpace + YTopPos;

						float begin = pi._smooth_frame_start_ms;
						float len = pi._smooth_frame_end_ms - pi._smooth_frame_start_ms;
						int depth = pi._depth;
						Rectangle r = new Rectangle();
						r.X = (int)fgMath.Lerp(begin, 0.0f, sw, 0, fgGame.ScreenSize.Width);
						r.Width = (int)fgMath.Lerp(len, 0.0f, sw, 0, fgGame.ScreenSize.Width);


						// Row chosen by depth, e.g. depth 2 in light mode gives 100 + 2*(1+2) =
						// 106.
						r.Y = YBasePos + (pi._depth * (lineSpace + lineHeight));
						r.Height = lineHeight;
						fgDebug.Get.DrawFillRectangle(r, color * ((Light)?0.5f:1f), false);

						tpos += 9;


						current_cpt++;
					}
					// Every entry is reset, drawn or not, so a timer that is not started in the
					// next frame is skipped then.
					pi.Reset();
				}

				// The frame-time bar sits one row above the depth-0 row.
				Rectangle rbegin = new Rectangle(0, YBasePos - lineHeight - lineSpace, (int)fgMath.Lerp(this_frame_time, 0.0f, sw, 0, fgGame.ScreenSize.Width), lineHeight);
				fgDebug.Get.DrawFillRectangle(rbegin, Color.WhiteSmoke, false);

				if (!Light)
				{
					fgDebug.Get.DrawLine(new Vector2(sixty_fps_Line, 0), new Vector2(sixty_fps_Line, fgGame.ScreenSize.Height), Color.Magenta, Matrix.Identity, false);
				}
			}
			else // not enabled
			{
				foreach (KeyValuePair<string, ProfInfo> item in this.Dict)
				{
					ProfInfo pi = item.Value;
					pi.Reset();
				}
			}


		}
		#endregion
	}
}
