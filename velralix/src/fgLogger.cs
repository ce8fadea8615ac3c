/*
 * Static logging entry points Log and Save, backed by a private list of event strings; both method
 * bodies are empty, so calls have no effect.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace velralix
{
	public static class fgLogger
    {
        static List<string> _events = new List<string>();

		public static void Log(string evt)
		{
		}

		public static void Save()
		{
		}
    }
}
