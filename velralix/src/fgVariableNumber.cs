/*
 * Wraps a float as a named variable whose text form is the number's default string conversion.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace velralix
{
    class fgVariableNumber : fgVariable
    {
        public float Variable = 0.0f;

        public override String ToString()
        {
            return Variable.ToString();
        }
    }
}
