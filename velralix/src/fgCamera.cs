/*
 * Builds a 2D view transform from a world-space target and converts points between world and
 * screen space. fgManager gives per-frame hooks; its GameTime Update stores two screen flags and
 * forwards elapsed seconds to the float Update that subclasses override. Each fgCamera Update
 * derives a wished focus from GetTarget plus a debug offset, moves Focus toward it, takes the zoom
 * from GetWishedZoom and rebuilds the matrix and its inverse, so conversions reflect the last
 * Update.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace velralix
{
/// <summary>
/// Holds one rectangle; _FindConfigFromTilePosition picks the first listed entry whose rectangle
/// holds a given point.
/// </summary>
class CameraConfig
{
	public Microsoft.Xna.Framework.Rectangle Rectangle;
	
	public static CameraConfig Interpolate(CameraConfig c1, CameraConfig c2, float t)
	{
		CameraConfig c = new CameraConfig();

		return c;
	}
}


public class fgManager
{
	public fgGameMode GameMode;
	public bool OtherScreenHasFocus;
	public bool CoveredByOtherScreen;


	public fgManager()
	{
	}

	public virtual void LoadContent()
	{
	}

	public virtual void UnloadContent()
    {
    }

	public virtual void Update(float delta_time)
    {
    }

	/// <summary>
	/// Stores both flags before forwarding elapsed time in seconds, so an override of the float
	/// Update already sees this frame's flags.
	/// </summary>
	public virtual void Update(Microsoft.Xna.Framework.GameTime gameTime, bool oshf, bool cbos)
	{
		OtherScreenHasFocus = oshf;
		CoveredByOtherScreen = cbos;

		Update((float)gameTime.ElapsedGameTime.TotalSeconds);
    }

	public virtual void Draw(float delta_time)
    {
    }

	public virtual void PostDraw(float delta_time)
	{
	}

}



public class fgCamera : fgManager
{
	public static fgCamera Get
	{
		get { return _this; }
	}

	/// <summary>
	/// Set by each constructor call, so the most recently built camera is the one returned by Get.
	/// </summary>
	private static fgCamera _this;

	public Vector2 Target
	{
		set { _target = value; }
	}

	private Vector2 _target = new Vector2(640, 360);
	
	protected float _zoom = 1.0f;

    private Matrix _matrix;
    private Matrix _inv_matrix;

	public virtual Vector2 GetTarget()
	{
		return _target;
	}

	public virtual float GetWishedZoom()
	{
		return _zoom;
	}

    private Vector2 Focus = new Vector2();
	private Vector2 _move_vector = Vector2.Zero;

	private List<CameraConfig> _config_list = new List<CameraConfig>();

    protected float InterpolationMovementSmoothness = 0;
    protected float InterpolationMovementSpeed = 0;

    protected float InterpolationZoomSmoothness = 0;
    protected float InterpolationZoomSpeed = 0;
		
	private float _config_interp_total_time = 0.5f;

	private CameraConfig _prev_config;
	private CameraConfig _next_config;
	private CameraConfig CurConfig;
	private float _config_interp_cur_time;
	
	private Vector2 _dbg_move = new Vector2();
	
	private bool _force_move = true;

	public bool AllowMouseControl = false;

	public void SetFocus(Vector2 focus)
	{
		Focus = focus;
		
		_force_move = true;
		_dbg_move = Vector2.Zero;
	}

	public Matrix Matrix { get { return _matrix; } }

	public float Scale { get { return _zoom; } }

	public Vector2 MatrixTranslation { get { return new Vector2(_matrix.Translation.X, _matrix.Translation.Y); } }

    public Vector2 TopLeft { get { return ScreenToWorld(new Vector2(0, 0)); } }

    public Vector2 BottomRight { get { return ScreenToWorld(new Vector2(fgGame.ScreenWidth - 1, fgGame.ScreenHeight - 1)); } }
    
    public fgCamera()
    {
        // The registration dereferences fgDebug.Get, so the debug system must exist before a
        // camera is built; key C binds DebugRefresh and DebugDraw.
        _this = this;

        fgDebug.Get.AddDebugMenu(Microsoft.Xna.Framework.Input.Keys.C, "fgCamera", new fgDebug.fgDebugFunc(DebugRefresh), new fgDebug.fgDebugFunc(DebugDraw));

    }
    
    public override void Update(float delta_time)
    {
        ProfInfo pi = fgProfile.Get.BeginProf("fgCamera");

        base.Update(delta_time);

        Vector2 t = GetTarget();
        
        // Subtracting half a screen in world units here and adding it back in
        // _ComputeFocusFromWorld cancels out, so the wished focus equals the target plus the debug
        // offset.
        t -= new Vector2(0.5f, 0.5f) * 
            new Vector2(fgGame.ScreenWidth, fgGame.ScreenHeight) / _zoom;

        Vector2 wish_focus;
        
        wish_focus = _ComputeFocusFromWorld(t) + _dbg_move;

        // With a nonzero speed, Focus advances by speed times delta_time along the unit direction
        // to the wished focus and snaps onto it when the remaining distance is shorter; e.g. speed
        // 200 at delta 0.016 gives a 3.2 unit step, so a 2 unit gap snaps.
        if (InterpolationMovementSpeed != 0)
        {
            Vector2 v;
            v = (wish_focus - Focus);
            float l;
            l = v.Length();
            v /= l;
            _move_vector += (v * InterpolationMovementSmoothness);
            _move_vector.Normalize();
            _move_vector = v;

            float d;
            d = delta_time * InterpolationMovementSpeed;
            if (l < d)
                Focus = wish_focus;
            else
                Focus += _move_vector * d;
        }
        else
            Focus = wish_focus;

        if (GetWishedZoom() != _zoom)
        {
            _zoom = GetWishedZoom();
        }

        _ComputeTransformationMatrix();
        
        pi.EndProf();
    }

	/// <summary>
	/// XNA multiplies row vectors, so points are first moved so Focus sits at the origin, then
	/// scaled, then shifted to the screen centre; e.g. Focus (100,50), zoom 2 and a 1280 by 720
	/// screen send world (110,50) to (660,360).
	/// </summary>
	private void _ComputeTransformationMatrix()
	{
		_matrix = Matrix.CreateTranslation(-Focus.X, -Focus.Y, 0);

        _matrix *= Matrix.CreateScale(_zoom);

        _matrix *= Matrix.CreateTranslation(fgGame.ScreenWidth / 2, fgGame.ScreenHeight / 2, 0);
        
		_inv_matrix = Matrix.Invert(_matrix);
	}
	
	public Vector2 ScreenToWorld(Vector2 src)
	{
		Microsoft.Xna.Framework.Vector3 v;
        v = Vector3.Transform(new Vector3(src, 0), _inv_matrix);
		
		return new Vector2(v.X, v.Y);
	}

	public Vector2 WorldToScreen(Vector2 src)
	{
        Microsoft.Xna.Framework.Vector3 v;
        v = Vector3.Transform(new Vector3(src, 0), _matrix);

		return new Vector2(v.X, v.Y);
    }

    public Point WorldToScreen(Point src)
    {
        Point p = new Point();
        Vector2 v = new Vector2(src.X, src.Y);
        v = WorldToScreen(v);

        // The casts truncate toward zero, so a negative fraction such as -0.5 becomes 0 rather
        // than -1.
        p.X = (int)v.X;
        p.Y = (int)v.Y;
        return p;
    }

    public float WorldToScreenY(float src)
    {
        return WorldToScreen(new Vector2(0, src)).Y;
    }

	private Vector2 _ComputeFocusFromWorld(Vector2 wrld)
	{
        return wrld + new Vector2(0.5f, 0.5f) * new Vector2(fgGame.ScreenWidth, fgGame.ScreenHeight) / _zoom;
    }

	private CameraConfig _FindConfigFromTilePosition(Vector2 tile_pos)
	{
		// Coordinates are truncated before the test, and the first rectangle in list order that
		// contains the point wins; null means none matches.
		int x = (int)tile_pos.X;
		int y = (int)tile_pos.Y;

		for (int cur_config = 0; cur_config < _config_list.Count; cur_config++)
		{
			CameraConfig c = _config_list[cur_config];

			if (c.Rectangle.Contains(x, y))
				return c;

		}


		return null;
	}
	
	public void DebugRefresh()
	{
        if (fgGame.Get.IsActive)
        {
            float delta_time = (float)fgGame.Get.GameTime.ElapsedGameTime.TotalSeconds;

            // Dividing by zoom keeps panning at 500 screen pixels per second whatever the zoom.
            float vel = (500) / _zoom;

            if (fgInput.Get.IsKeyDown(Keys.LeftAlt))
            {
                if (fgInput.Get.IsKeyDown(Keys.Left))
                    _dbg_move.X -= delta_time * vel;
                if (fgInput.Get.IsKeyDown(Keys.Right))
                    _dbg_move.X += delta_time * vel;
                if (fgInput.Get.IsKeyDown(Keys.Up))
                    _dbg_move.Y -= delta_time * vel;
                if (fgInput.Get.IsKeyDown(Keys.Down))
                    _dbg_move.Y += delta_time * vel;
                if (fgInput.Get.IsKeyDown(Keys.Add))
                    _zoom += .01f * delta_time * 100.0f;
                if (fgInput.Get.IsKeyDown(Keys.Subtract))
                    _zoom -= 0.01f * delta_time * 100.0f;
            }

            // Reset to 0.01 rather than 0, since the pan speed divides by the zoom and the view
            // transform is inverted.
            if (_zoom < 0.0f)
                _zoom = 0.01f;
        }
	}

	private void _MouseRefresh(float delta_time)
	{
        if (fgGame.Get.IsActive)
        {
            float vel = (500) / _zoom;

            Vector2 m;
            m = fgInput.Get.GetMousePos();

            if (m.X < 0)
                _dbg_move.X -= delta_time * vel;

            if (m.X > fgGame.ScreenWidth)
                _dbg_move.X += delta_time * vel;

            if (m.Y < 0)
                _dbg_move.Y -= delta_time * vel;

            if (m.Y > fgGame.ScreenHeight)
                _dbg_move.Y += delta_time * vel;

            // ScrollWheelMovement is already scaled by 0.1, so a raw wheel delta of 120 adds 0.06
            // to the zoom.
            _zoom += fgInput.Get.ScrollWheelMovement * 0.005f;

            if (_zoom < 0.0f)
                _zoom = 0.01f;
        }
	}

	public void DebugDraw()
    {
	}
}

}
