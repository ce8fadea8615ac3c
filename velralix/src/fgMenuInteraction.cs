/*
 * Animates one menu text item as a hoverable entry. Each Update advances a timer, offsets the item
 * from its starting position along a cosine, optionally pulses its alpha, and swaps its colour
 * while the mouse is over it. The starting position and colour are captured at construction, so
 * later edits to the item's position or colour are overwritten on the next Update. Callers read
 * Overed to detect hover and Message for the text tied to the entry.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace velralix
{
    public class fgMenuInteraction
    {
        public fgMenuInteraction(fgMenuText item, EAnimType anim_type, float anim_value_max, bool b_alpha_sine, Color overed_color, string message)
        {
            _item = item;
            _anim_type = anim_type;
            _anim_value_max = anim_value_max;
            _b_alpha_sine = b_alpha_sine;
            _overed_color = overed_color;
            _message = message;

            _initial_pos = _item.Pos;
            _initial_color = _item.Color;
        }

        public void Update(float delta_time)
        {
            _time += delta_time;

            // Compute the deplacement value
            float anim = (float)Math.Cos(_time * 10.5f) * _anim_value_max;

            // exec deplacement
            switch (_anim_type)
            {
                case EAnimType.Horizontal: _item.Pos.X = _initial_pos.X + anim; break;
                case EAnimType.Vertical: _item.Pos.Y = _initial_pos.Y + anim; break;
            }

            // Else alpha sine
            if (_b_alpha_sine == true)
            {
                // Alpha oscillates between 0.4 and 1.0.
                _item.SetAlpha((float)Math.Cos(_time * 8.5f) * 0.3f + 0.7f);
            }

            // Mouse overed
            Point mouse_pos = fgInput.Get.GetMousePoint();
            // The hit test runs after the move, so it uses this frame's displaced position.
            Overed = _item.ComputeBoundingRectangle().Contains(mouse_pos);

            if (Overed == true)
            {
                _item.Color = _overed_color;
            }
            else
            {
                _item.Color = _initial_color;
            }
        }

        public string Message
        {
            get
            {
                return _message;
            }
        }

        private EAnimType _anim_type = EAnimType.None;
        private float _anim_value_max = 0.0f;
        private bool _b_alpha_sine = false;
        private Color _overed_color = Color.White;
        private string _message = "";

        float _time = 0.0f;

        fgMenuText _item = null;

        public bool Overed = false;

        Vector2 _initial_pos = Vector2.Zero;
        Color _initial_color;

        public enum EAnimType
        {
            None,
            Horizontal,
            Vertical
        }
    }
}
