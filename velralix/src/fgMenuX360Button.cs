/*
 * A menu text item draws Xbox 360 controller buttons as glyphs from a dedicated button font. Its
 * Id is a button name such as "A" or "RB". GenerateText swaps that name for the glyph character,
 * and Draw scales the glyph per button. Static helpers convert between Buttons values, short names
 * and glyph characters, and give a per-button scale and vertical shift.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace velralix
{
public class fgMenuX360Button : fgMenuText
{
	public fgMenuX360Button()
	{}
	
	public fgMenuX360Button(string Button, Vector2 pos)
	: base(Button, pos, TextAlignment.Center)
	{}

	public override SpriteFont GetFont()
	{
		return fgInterface.Get.FontButtons;
	}

	public override void GenerateText( List<fgTextVariables> ltv, bool disableERR )
	{
		// Variables and the error flag are ignored; an unknown Id falls back to the Guide glyph.
		_generated_text = ButtonNameToText(Id, false);
	}

	public static string ButtonToText(Buttons button)
	{
		string btname = button.ToString();
		// Sticks, shoulders and triggers get short names and all four D-pad directions share one
		// glyph. Other buttons keep their upper-cased enum name, so Start becomes "START", while a
		// name missing from the table, such as "LEFTTHUMBSTICKUP", yields the Guide glyph.
		if (button == Buttons.LeftStick) btname = "LS"; else
		if (button == Buttons.DPadUp || button == Buttons.DPadDown || button == Buttons.DPadLeft || button == Buttons.DPadRight) btname = "DPAD"; else
		if (button == Buttons.RightStick) btname = "RS"; else
		if (button == Buttons.RightShoulder) btname = "RB"; else
		if (button == Buttons.LeftShoulder) btname = "LB"; else
		if (button == Buttons.RightTrigger) btname = "RT"; else
		if (button == Buttons.LeftTrigger) btname = "LT";
		return ButtonNameToText(btname.ToUpper(), false);
	}

	// return the character associate with a button name
	public static string ButtonNameToText(string button_name, bool null_if_not_found)
	{
		// Must stay the exact inverse of TextToButtonName; unknown names give the Guide glyph "$"
		// unless null is requested.
		switch (button_name)
		{
			case "LS": return " ";
			case "DPAD": return "!";
			case "RS": return "\"";
			case "BACK": return "#";
			case "GUIDE": return "$";
			case "START": return "%";
			case "X": return "&";
			case "A": return "'";
			case "Y": return "(";
			case "B": return ")";
			case "RB": return "*";
			case "RT": return "+";
			case "LT": return ",";
			case "LB": return "-";
			default: if (!null_if_not_found) return "$"; else return null;
		}
	}

	// return the button name associate with a character
	public static string TextToButtonName(string text, bool null_if_not_found)
	{
		switch (text)
		{
			case " ": return "LS";
			case "!": return "DPAD";
			case "\"": return "RS";
			case "#": return "BACK";
			case "$": return "GUIDE";
			case "%": return "START";
			case "&": return "X";
			case "'": return "A";
			case "(": return "Y";
			case ")": return "B";
			case "*": return "RB";
			case "+": return "RT";
			case ",": return "LT";
			case "-": return "LB";
			// Unknown characters map to "GUIDE" unless null is requested.
			default: if (!null_if_not_found) return "GUIDE"; else return null;
		}
	}

	public static float GetScaleFromButtonName( string button_name)
	{
		switch (button_name)
		{
			case "LS":
			case "RS":
			case "LT":
			// Stick and trigger glyphs are drawn at three-quarter size.
			case "RT": return 0.75f;
			default: return 1f;
		}
	}

	public static int GetVerticalShiftFromButtonName( string button_name )
	{
		switch (button_name)
		{
			case "A":
			case "B":
			case "X":
			// Pixel shift per button: face buttons 8, sticks and triggers 10, all others 12.
			case "Y": return 8;
			case "LS":
			case "RS":
			case "LT":
			case "RT": return 10;
			default: return 12;
		}
	}

	public override void Draw(fgMenuDialog dialog, SpriteBatch sb, Vector2 pos_dlg, byte alpha, float angle, float pscale)
	{
		// The button scale multiplies the caller's, so "LT" with pscale 2 draws at 1.5.
		float tscale = fgMenuX360Button.GetScaleFromButtonName(Id) * pscale;
		base.Draw(dialog, sb, pos_dlg, alpha, angle, tscale);
	}
}

}
