/*
 * Wraps a string as a named variable; one constructor sets both name and value, and the text form
 * is the value itself.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace velralix
{
    class fgVariableString : fgVariable
    {
        public string Variable = "";

        public fgVariableString() {}

        public fgVariableString(string n, string v)
        {
            Name = n;
            Variable = v;
        }

        public override String ToString()
        {
            return Variable;
        }
    }
}
