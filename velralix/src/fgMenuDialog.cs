/*
 * Runs a menu dialog built from a list of text, image and button items. Each frame it moves a
 * focused button using pad directions or mouse hover, and turns button and pad presses into string
 * messages for a callback. LoadContent loads the background and the buttons and decides whether
 * vertical wrap-around is allowed. Open then sorts the items into reading order, fills in variable
 * text and picks the first focus. Update moves focus and sends messages, Draw renders the
 * background, the callbacks and the visible items, and Close hands the dialog back to the
 * interface. The constructors that take no argument or a name add the instance to the interface's
 * dialog list, and the finalizer removes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace velralix
{
	/// <summary>
	/// classe d'affichage de texte qui prend en compte les balises [F0O0]
	/// </summary>
	public class fgMenuDialog
	{
		public string Name = "";
		public string BackgroundTextureName = "";
		/// <summary>
		/// Set by LoadBackgroundTexture; while it is null, Draw skips the background.
		/// </summary>
		private Texture2D _bg_texture;

		/// <summary>
		/// SetVariable adds to or updates this list by name, and GenerateTexts passes it to every
		/// item.
		/// </summary>
		private List<fgTextVariables> _variables = new List<fgTextVariables>();
		[ContentSerializerIgnore]
		public List<fgTextVariables> Variables { get { return _variables; } }
		
		public List<fgMenuText> Items = new List<fgMenuText>();
		/// <summary>
		/// Sent when A is pressed while no button has focus; an empty string sends nothing, because
		/// _SendMsg drops empty messages.
		/// </summary>
		public string GlobalAMessage = "";
		public string GlobalBMessage = "";
		/// <summary>
		/// The Optional attribute lets content files leave out the X and Y messages, which then
		/// stay empty and send nothing.
		/// </summary>
		[ContentSerializer( Optional = true )]
		public string GlobalXMessage = "";
		[ContentSerializer( Optional = true )]
		public string GlobalYMessage = "";
		[ContentSerializer( Optional = true )]
		public bool Transition = true;

		[ContentSerializerIgnore]
		public bool DisableERR = false;

		/// <summary>
		/// Stored by Open; _SendMsg passes every non-empty message to it.
		/// </summary>
		fgUIMessageCbk _msg_cbk;
		bool _b_open = false;
		[ContentSerializerIgnore]
		public bool IsOpen { get { return _b_open; } }

		[ContentSerializerIgnore]
		public fgMenuDialogDrawCbk     DrawCallback { get; set; }
		[ContentSerializerIgnore]
		public fgMenuDialogDrawCbk     PreDrawCallback { get; set; }
		[ContentSerializerIgnore]
		public fgMenuDialogFocusCbk    FocusCallback { get; set; }
		
		fgMenuButton _focused_button = null;
		[ContentSerializerIgnore]
		public fgMenuButton FocusedButton { get { return _focused_button; } }
		
		fgMenuButton _last_focused_button = null;
		[ContentSerializerIgnore]
		public fgMenuButton LastFocusedButton { get { return _last_focused_button; } }
		/// <summary>
		/// Grows by delta_time in Update and goes back to zero in Open and on every focus change.
		/// </summary>
		float          _time_since_last_focus_change;
		public float TimeSinceLastFocusChange { get { return _time_since_last_focus_change; } }

		bool           _b_change_focus = false;
		/// <summary>
		/// Puts every image before every non-image, then sorts each group by Y and then by X, which
		/// is reading order. For example, a button at (100,50) sorts before one at (20,80).
		/// Keyboard navigation walks Items by index, so this order decides where Up and Down go.
		/// </summary>
		static int ComparefgMenuTexts( fgMenuText t1, fgMenuText t2 )
		{
			if ( t1 == t2 )
				return 0;
			if ( ( t1 is fgMenuImage ) && !( t2 is fgMenuImage ) )
				return -1;
			if ( !( t1 is fgMenuImage ) && ( t2 is fgMenuImage ) )
				return 1;
			 
			if ( t1.Pos.Y > t2.Pos.Y )
				return 1;
			if ( t1.Pos.Y < t2.Pos.Y )
				return -1;

			if ( t1.Pos.X > t2.Pos.X )
				return 1;
			if ( t1.Pos.X < t2.Pos.X )
				return -1;
			return 0;
		}

		/// <summary>
		/// Only LoadContent changes this; when it is false, Up or Down at the end of the list does
		/// not wrap around.
		/// </summary>
		bool _b_allow_up_down_loop = true;

		public fgMenuDialog()
		{
			Name = "";
			if ( fgInterface.Get != null )
				fgInterface.Get.Dialogs.Add( this );
		}

		/// <summary>
		/// Sets focus to null if no button has this confirm message.
		/// </summary>
		public void SetFocusedButton( string btn_message )
		{
			_focused_button = FindButtonByMessage( btn_message );
		}
		/// <summary>
		/// With LeftRight set, the focused button sends its MessageConfirm plus "L" or "R" when
		/// Left or Right is pressed.
		/// </summary>
		public void SetLeftRightMsg( string id, bool state )
		{
			fgMenuButton btn = FindItemById( id ) as fgMenuButton;
			btn.LeftRight = state;
		}

		/// <summary>
		/// Copies plain fgMenuText items only when their exact type matches. Buttons, images and
		/// other subclasses end up shared with src. Variables, Transition and DisableERR are not
		/// copied, and this constructor does not register the dialog with the interface.
		/// </summary>
		public fgMenuDialog( fgMenuDialog src )
		{
			Name = src.Name;
			BackgroundTextureName = src.BackgroundTextureName;
			for ( int i = 0; i < src.Items.Count; ++i )
			{
				if ( src.Items[i].GetType() == typeof( fgMenuText ) )
					Items.Add( new fgMenuText( src.Items[i] ) );
				else
					Items.Add( src.Items[i] );
			}

			DrawCallback = src.DrawCallback;
			PreDrawCallback = src.PreDrawCallback;
			FocusCallback = src.FocusCallback;

			GlobalAMessage = src.GlobalAMessage;
			GlobalBMessage = src.GlobalBMessage;
			GlobalXMessage = src.GlobalXMessage;
			GlobalYMessage = src.GlobalYMessage;
		}

		public fgMenuDialog( string name )
		{
			Name = name;
			if ( fgInterface.Get != null )
				fgInterface.Get.Dialogs.Add( this );
		}

		~fgMenuDialog()
		{
			if ( fgInterface.Get != null )
				fgInterface.Get.Dialogs.Remove( this );
		}

		/// <summary>
		/// Call this before Open, so that background and button content are loaded.
		/// </summary>
		public void LoadContent()
		{
			LoadBackgroundTexture();
			for ( int i = 0; i < Items.Count; ++i )
			{
				fgMenuButton btn = Items[i] as fgMenuButton;
				if ( btn != null )
				{
					btn.LoadContent();
					// Any two buttons on the same Y, such as two side by side at Y=200, turn off
					// wrap-around for the whole dialog.
					for ( int j = i + 1; j < Items.Count; ++j )
					{
						fgMenuButton btn2 = Items[j] as fgMenuButton;
						if ( btn2 != null && btn.Pos.Y == btn2.Pos.Y )
						{
							_b_allow_up_down_loop = false;
						}
					}
				}
			}
		}

		public void LoadBackgroundTexture()
		{
			if ( BackgroundTextureName != null && BackgroundTextureName != "" )
			{
				// Tries the name under "dlg/" first; if that gives null, it tries the bare name.
				_bg_texture = fgGame.Get.
					TryLoadContent<Texture2D>( "dlg/" + BackgroundTextureName );
				if ( _bg_texture == null )
					_bg_texture = fgGame.Get.
						TryLoadContent<Texture2D>( BackgroundTextureName );
			}
			else
				_bg_texture = null;

		}
		public void Open( fgUIMessageCbk callback )
		{
			Open( callback, EBGFX.BLOOM );
		}

		/// <summary>
		/// Items are sorted before focus is picked, so with keyboard or pad control the first
		/// button in reading order gets focus. With mouse control, focus starts as null and Update
		/// takes it from the hover position.
		/// </summary>
		public fgDialogScreen Open( fgUIMessageCbk callback, EBGFX ebgfx )
		{
			fgLogger.Log( "OpenDialog " + Name );
			_msg_cbk = callback;
			_b_open = true;
			Items.Sort( ComparefgMenuTexts );
			GenerateTexts();
			_focused_button = null;
			if ( !fgInterface.MouseControl )
			{
				for ( int i = 0;i < Items.Count;++i )
				{
					if ( Items[i] is fgMenuButton )
					{
						_focused_button = (fgMenuButton)Items[i];
						break;
					}
				}
			}
			_last_focused_button = null;
			_time_since_last_focus_change = 0.0f;
			return fgInterface.Get.OpenDialog( this, ebgfx );
		}

		public void ChangeTextInputFocus()
		{
			_b_change_focus = true;
		}

		public void GenerateTexts()
		{
			foreach ( fgMenuText t in Items )
			{
				t.GenerateText( Variables, DisableERR );
			}
		}
		/// <summary>
		/// Does not rebuild any text; call GenerateTexts or GenerateSingleText afterwards for the
		/// new value to show.
		/// </summary>
		public void SetVariable( string variable, string value )
		{
			fgTextVariables var = FindVariable( variable );
			if ( var == null )
				Variables.Add( new fgTextVariables( variable, value ) );
			else
				var.Value = value;
		}
		public void SetVariable( string variable, int value )
		{
			SetVariable( variable, value.ToString() );
		}
		/// <summary>
		/// Does nothing if no item has this id.
		/// </summary>
		public void GenerateSingleText( string text_id )
		{
			fgMenuText t = FindItemById( text_id );
			if ( t != null )
				t.GenerateText( Variables, DisableERR );
		}
		public void Close()
		{
			Close( false );
		}

		public void Close( bool immediate )
		{
			// This guard makes a second Close a no-op, so the interface is told only once.
			if ( _b_open )
			{
				fgLogger.Log( "CloseDialog " + Name );
				_last_focused_button = null;
				_b_open = false;
				fgInterface.Get.CloseDialog( this, immediate );
			}
		}

		public void Update( float delta_time )
		{
			_time_since_last_focus_change += delta_time;
			if ( _b_change_focus )
				_b_change_focus = false;

			// Détermine la nouvelle cible
			bool b_change_focus_unactive = false;
			// A focused button that has become disabled forces a forward search that accepts both
			// the Down and the Right directions.
			if ( _focused_button != null && !_focused_button.Enabled )
				b_change_focus_unactive = true;

			if ( !fgInterface.MouseControl )
			{
				if ( _focused_button != null )
				{
					fgMenuButton prev_btn = _focused_button;

					//Trouve l'index du bouton actuel
					int current_btn_idx = -1;

					// If the focused button is not in Items, the index ends at Items.Count.
					for ( current_btn_idx = 0; current_btn_idx < Items.Count; ++current_btn_idx )
					{
						if ( _focused_button == Items[current_btn_idx] )
							break;
					}

					/// On se déplace
					if ( fgInterface.UpIsPressed() || fgInterface.LeftIsPressed() )
					{
						// Searches backwards for the first enabled button whose direction fits. Up
						// accepts angles from 1.25π to 1.75π (PiOver2 × 2.5 to × 3.5) and Left
						// accepts 0.75π to 1.25π.
						for ( int i = current_btn_idx - 1; i >= 0; --i )
						{
							if ( !( Items[i] is fgMenuButton ) || !( ( fgMenuButton )( Items[i] ) ).Enabled )
								continue;

							Vector2 diff_vector = Items[i].Pos - _focused_button.Pos;
							diff_vector.Normalize();
							float angle = fgMath.ComputeAngleWithVector100( diff_vector );

							if ( ( fgInterface.UpIsPressed() &&
								angle >= MathHelper.PiOver2 * 2.5f &&
								angle <= MathHelper.PiOver2 * 3.5f ) ||
								( fgInterface.LeftIsPressed() &&
								angle >= MathHelper.PiOver2 * 1.5f &&
								angle <= MathHelper.PiOver2 * 2.5f ) )
							{
								_focused_button = ( fgMenuButton )( Items[i] );
								break;
							}
						}

						// Wraps around. The loop has no break, so it ends on the last enabled
						// button after the current one. For example, from the top of three stacked
						// buttons, Up goes to the bottom one.
						if ( _focused_button == prev_btn && _b_allow_up_down_loop && !fgInterface.LeftIsPressed() )
						{
							/// On boucle
							for ( int i = current_btn_idx + 1; i < Items.Count; ++i )
							{
								if ( !( Items[i] is fgMenuButton ) || !( ( fgMenuButton )( Items[i] ) ).Enabled )
									continue;

								_focused_button = ( fgMenuButton )( Items[i] );
							}
						}
					}

					/// On se déplace
					if ( fgInterface.DownIsPressed() || fgInterface.RightIsPressed() || b_change_focus_unactive )
					{
						// Searches forwards. A button at exactly the same position is skipped,
						// because normalizing a zero vector would give NaN.
						for ( int i = current_btn_idx + 1; i < Items.Count; ++i )
						{
							if ( !( Items[i] is fgMenuButton ) || !( ( fgMenuButton )( Items[i] ) ).Enabled )
								continue;

							Vector2 diff_vector = Items[i].Pos - _focused_button.Pos;
							if ( diff_vector.Length() == 0 )
								continue;
							diff_vector.Normalize();
							float angle = fgMath.ComputeAngleWithVector100( diff_vector );

							// Down accepts 0.25π to 0.75π, and Right accepts angles up to 0.25π or
							// from 1.75π.
							if ( ( ( fgInterface.DownIsPressed() || b_change_focus_unactive ) &&
								angle >= MathHelper.PiOver2 * 0.5f &&
								angle <= MathHelper.PiOver2 * 1.5f ) ||
								( ( fgInterface.RightIsPressed() || b_change_focus_unactive ) &&
								( angle <= MathHelper.PiOver2 * 0.5f ||
								angle >= MathHelper.PiOver2 * 3.5f ) ) )
							{
								_focused_button = ( fgMenuButton )( Items[i] );
								break;
							}
						}

						// Also has no break, so it ends on the first enabled button before the
						// current one.
						if ( _focused_button == prev_btn && _b_allow_up_down_loop && !fgInterface.RightIsPressed() )
						{
							/// On boucle
							for ( int i = current_btn_idx - 1; i >= 0; --i )
							{
								if ( !( Items[i] is fgMenuButton ) || !( ( fgMenuButton )( Items[i] ) ).Enabled )
									continue;

								_focused_button = ( fgMenuButton )( Items[i] );
							}
						}
					}
					// A move forced by a disabled button changes focus and resets the timer, but
					// it plays no sound.
					if ( _focused_button != prev_btn )
					{
						_last_focused_button = prev_btn;
						_time_since_last_focus_change = 0.0f;

						if ( !b_change_focus_unactive
							&& fgInterface.Get.PlaySound != null )
							fgInterface.Get.PlaySound( "ui_move" );
					}
				}
			}
			else
			{
				/// This if to enable mouse control

				Point mp = fgInput.Get.GetMousePoint();

				// Picks the first enabled button whose rectangle holds the mouse point;
				// FocusCallback may replace the choice, including with null.
				fgMenuButton new_focused = null;
				for ( int i = 0; i < Items.Count; ++i )
				{
					fgMenuButton btn = Items[i] as fgMenuButton;
					if ( btn == null || !btn.Enabled )
						continue;
					if ( btn.ComputeBoundingRectangle().Contains( mp ) )
					{
						new_focused = btn;
						break;
					}
				}
				if ( FocusCallback != null )
					new_focused = FocusCallback( this, new_focused );

				// Items are updated only under mouse control. The first item with a non-empty
				// MessageToSend sends it and stops the loop, so later items miss their update in
				// that frame.
				for ( int i = 0; i < Items.Count; ++i )
				{
					Items[i].Update( delta_time );
					String snd = Items[i].MessageToSend;
					if ( snd != "" )
					{
						_SendMsg( snd );
						break;
					}
				}
				if ( _focused_button != new_focused )
				{
					_last_focused_button = _focused_button;
					_focused_button = new_focused;
					_time_since_last_focus_change = 0.0f;
					if ( fgInterface.Get.PlaySound != null
						&& _focused_button != null )
						fgInterface.Get.PlaySound( "ui_move" );
				}
			}

			// Only one branch runs per frame, in the order A, B, X, Y, then left/right. With a
			// focused button, A sends its MessageConfirm; otherwise it sends GlobalAMessage. The
			// sound plays only if the message is non-empty.
			if ( fgInterface.AIsPressed() )
			{
				bool b_play_sound = false;
				if ( _focused_button != null )
				{
					if ( _focused_button.MessageConfirm != "" )
						b_play_sound = true;
					_SendMsg( _focused_button.MessageConfirm );
				}
				else
				{
					_SendMsg( GlobalAMessage );
					if ( GlobalAMessage != "" )
						b_play_sound = true;
				}
				if ( b_play_sound
					&& fgInterface.Get.PlaySound != null )
					fgInterface.Get.PlaySound( "ui_valid" );
			}
			else if ( fgInterface.BIsPressed() && GlobalBMessage != "" )
			{
				if ( fgInterface.Get.PlaySound != null )
					fgInterface.Get.PlaySound( "ui_cancel" );
				_SendMsg( GlobalBMessage );
			}
			else if ( fgInterface.XIsPressed() && GlobalXMessage != "" )
			{
				if ( fgInterface.Get.PlaySound != null )
					fgInterface.Get.PlaySound( "ui_valid" );
				_SendMsg( GlobalXMessage );
			}
			else if ( fgInterface.YIsPressed() && GlobalYMessage != "" )
			{
				if ( fgInterface.Get.PlaySound != null )
					fgInterface.Get.PlaySound( "ui_valid" );
				_SendMsg( GlobalYMessage );
			}
			else if ( FocusedButton != null && FocusedButton.LeftRight )
			{
				// These are separate checks, so pressing both directions in one frame sends both
				// the "L" and the "R" message.
				if ( fgInterface.LeftIsPressed() )
				{
					if ( fgInterface.Get.PlaySound != null )
						fgInterface.Get.PlaySound( "ui_valid" );
					_SendMsg( FocusedButton.MessageConfirm + "L" );
				}
				if ( fgInterface.RightIsPressed() )
				{
					if ( fgInterface.Get.PlaySound != null )
						fgInterface.Get.PlaySound( "ui_valid" );
					_SendMsg( FocusedButton.MessageConfirm + "R" );
				}
			}
		}

		/// <summary>
		/// Centers the background on the title safe area, offset by pos. The alpha value maps 0–255
		/// to a color multiplier, so 128 gives about 0.5.
		/// </summary>
		public void Draw( SpriteBatch sb, Vector2 pos, byte alpha )
		{
			if ( _bg_texture != null )
			{
				Rectangle title_rect = fgGame.TitleSafeArea;
				Vector2 tex_pos = new Vector2( 
					(float)title_rect.Center.X - ( _bg_texture.Width / 2.0f ), 
					(float)fgGame.TitleSafeArea.Center.Y - ( _bg_texture.Height / 2.0f ) ) + pos;
				sb.Draw( _bg_texture, tex_pos, Color.White
					* ( (float)( alpha ) / 255.0f ) );

			}

			if ( PreDrawCallback != null )
				PreDrawCallback( this, sb, pos, alpha );

			for ( int i = 0; i < Items.Count; ++i )
			{
				fgMenuText txt = Items[i];
				if ( txt.Visible )
					txt.Draw( this, sb, pos, alpha, 0.0f, 1.0f );
			}

			if ( DrawCallback != null )
				DrawCallback( this, sb,pos,alpha );
		}
		
		/// <summary>
		/// Changes only the first item with the matching id.
		/// </summary>
		public void ShowItem( string item_name, bool visible )
		{
			for (int i=0;i<Items.Count;++i)
				if ( Items[i].Id == item_name )
				{
					Items[i].Visible = visible;
					return;
				}
		}

		public fgTextVariables FindVariable( string var_name )
		{
			for ( int i = 0; i < Variables.Count; ++i )
				if ( Variables[i].Name == var_name )
					return Variables[i];
			return null;
		}

		public fgMenuButton FindButtonByMessage( string message )
		{
			for ( int i=0; i<Items.Count; ++i )
			{
				fgMenuButton b = Items[i] as fgMenuButton;
				if ( b != null &&
					b.MessageConfirm == message )
					return b;
			}
			return null;
		}

		public fgMenuText FindItemById( string id )
		{
			for ( int i = 0; i < Items.Count; ++i )
				if ( Items[i].Id == id )
					return Items[i];
			return null;
		}

		/// <summary>
		/// Drops the message when there is no callback or the message is empty. If the callback
		/// returns false for "buy", the marketplace is shown.
		/// </summary>
		private void _SendMsg( string message )
		{
			if ( _msg_cbk != null && message != "" )
			{
				fgLogger.Log( message  +" sent from " + Name);
                if (!_msg_cbk(this, message) && message == "buy")
                {
                    fgGame.Get.TryToShowMarketplace();
                }
			}
		}
	}
}
