/*
 * Shows a scrolling list of menu lines, each built from one template dialog, with a window of
 * _nb_lines_screen lines starting at _top_screen_line. Update moves the selection on up or down
 * input and, when the selection leaves the window, shifts the window by one line and moves
 * _top_line_position.Y by one line height the other way. Two timers, -1 when idle, drive a 0.2 s
 * highlight slide and a 0.35 s scroll that Draw interpolates.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace velralix
{
public class fgMenuList
    
{
#region variables
	private const float _change_selection_total_time = 0.2f;
	private const float _scroll_total_time = 0.35f;
	
	private int _nb_lines_screen;
	
	private int _selected_line;
	
	private int _top_screen_line;

	private List<fgMenuDialog> _lines = new List<fgMenuDialog>();

	private int _prev_selected_line = -1;
	private float _change_selection_timer = -1;

	#endregion variables

	#region properties
	public int NbLinesList { get { return _lines.Count; } }
	/// <summary>
	/// Index of the last line the window can show; it may pass the end of the list, so Draw clamps
	/// it.
	/// </summary>
	private int _last_screen_line { get { return _top_screen_line + _nb_lines_screen - 1; } }
	#endregion properties

	protected Vector2 _top_line_position = fgGame.ScreenCenterVector;
	protected fgDrawSprite _selection_sprite;

	private float _time = 0;

    protected float _line_height = 40;

    private float _scroll_timer = -1;
    private float _start_scroll_y = 0;
    private int _scroll_way = 0;
    
    public fgMenuList(Vector2 top_pos, float line_height, int nb_lines_screen, int nb_lines_list, fgMenuDialog line)
    {
        _line_height = line_height;
        
        _top_line_position = top_pos;

        _nb_lines_screen = nb_lines_screen;
        for (int cur_line = 0; cur_line < nb_lines_list; cur_line++)
        {
            // Each line is built from the template by the fgMenuDialog constructor; SetVariable
            // and GenerateTexts then work on one line or on all of them.
            _lines.Add(new fgMenuDialog(line));
        }
    }

    public void SetVariable(int i_line_list, string var, string value)
    {
        _lines[i_line_list].SetVariable(var, value);
    }

    public void GenerateTexts()
    {
        for (int cur_line = 0; cur_line < _lines.Count; cur_line++)
            _lines[cur_line].GenerateTexts();
    }

    public bool IsOnScreen(int line_list)
    {
        if (line_list >= _top_screen_line && line_list <= _last_screen_line)
            return true;
        return false;
    }

	public virtual void Update(float delta_time)
	{
        _time += delta_time;

        if (HasInput())
		{
			// Down and Up are checked separately, so both can act in the same frame.
			if (fgInterface.DownIsPressed() && (_selected_line < NbLinesList - 1))
			{
				_prev_selected_line = _selected_line;
				_change_selection_timer = 0;
				
				_selected_line++;
				
				if (_selected_line > _last_screen_line)
				{
					_top_screen_line++;

					_start_scroll_y = _top_line_position.Y;
                    _top_line_position.Y -= _line_height;
					
					_scroll_timer = 0;
					_scroll_way = 1;
				}
			}
			
			if (fgInterface.UpIsPressed() && (_selected_line > 0))
			{
				_prev_selected_line = _selected_line;
				_change_selection_timer = 0;
				
				_selected_line--;
				
				if (_selected_line < _top_screen_line)
				{
					_top_screen_line--;

                    _start_scroll_y = _top_line_position.Y;
                    _top_line_position.Y += _line_height;

					_scroll_timer = 0;
					_scroll_way = -1;
				}
			}
		}

		if (_change_selection_timer >= 0)
		{
			_change_selection_timer += delta_time;
			if (_change_selection_timer >= _change_selection_total_time)
				_change_selection_timer = -1;
		}

		if (_scroll_timer >= 0)
		{
			_scroll_timer += delta_time;
			if (_scroll_timer >= _scroll_total_time)
				_scroll_timer = -1;
		}
	}

	public virtual void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch sb, byte alpha)
	{
		Vector2 v = _top_line_position;
    
		int first_to_draw = _top_screen_line;
		int last_to_draw = System.Math.Min(_last_screen_line, NbLinesList - 1);
		
		float y_p = 1;
		
		// While scrolling, the base Y eases from its old value to the new one and one extra line
		// is drawn on the side being left, so it can fade out as the entering line fades in.
		if (_scroll_timer >= 0)
		{
            v.Y = fgMath.LerpSmooth(_scroll_timer, 0, _scroll_total_time, _start_scroll_y, _top_line_position.Y);
			y_p = fgMath.LerpSmooth(_scroll_timer, 0, _scroll_total_time, 0, 1);

			if (_scroll_way > 0)
				first_to_draw--;
			else if (_scroll_way < 0)
				last_to_draw++;
		}
		
		if (_selection_sprite != null)
		{
			Vector2 pp = v;
	
			if (_change_selection_timer >= 0)
				pp.Y += fgMath.LerpSmooth(_change_selection_timer, 0, _change_selection_total_time, _prev_selected_line, _selected_line) * _line_height;
			else
				pp.Y += _selected_line * _line_height;
				
			// The highlight pulses over time and is dimmed while a selection change is under way.
			float vis = fgMath.SineCurve(_time, 1, 0.5f, 1);
			
			float vis2 = 1;
			if (_change_selection_timer < 0.1f && _change_selection_timer >= 0)
				vis2 = fgMath.LerpSmooth(_change_selection_timer, 0, 0.1f, 1, 0);
			else
				if (_change_selection_timer > 0.1f)
					vis2 = fgMath.LerpSmooth(_change_selection_timer, _change_selection_total_time, 0.1f, 1, 0);
			
			_selection_sprite.DrawCenteredRotated(sb, pp, 0, Microsoft.Xna.Framework.Color.White * (alpha / 255.0f * vis * vis2));
		}

		// Positions are passed to each line relative to the screen centre.
		for (int cur_line = first_to_draw; cur_line <= last_to_draw; cur_line++)
		{
			Vector2 p = v;
			p.Y += cur_line * _line_height;
			
			float va = 1;
			if (_scroll_timer >= 0)
			{
				if (cur_line == first_to_draw)
				{
					va = (_scroll_way < 0 ) ? y_p : 1 - y_p;
				}
				else if (cur_line == last_to_draw)
				{
					va = (_scroll_way > 0 ) ? y_p : 1 - y_p;
				}
			}
			
            _lines[cur_line].Draw(sb,p - fgGame.ScreenCenterVector, (byte)(va * alpha));
        }
	}

	/// <summary>
	/// Override to block navigation; the timers and animation still advance when it returns false.
	/// </summary>
	public virtual bool HasInput()
	{
		return true;
	}
}
}
