/*
 * Holds a named list of variables with a cursor that Next and Prev move within 0 to Count - 1,
 * returning false instead of moving past either end. The start and end checks recurse into the
 * first or current child, and SetAtStart resets every nested cursor.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace velralix
{
    public class fgVariableList : fgVariable
    {
        // navigation inside the list
        int _navigation_index = 0;
        public int NavigationIndex { get { return _navigation_index; } }

        public List<fgVariable> Variables = new List<fgVariable>();

        public override void SetAtStart()
        {
            _navigation_index = 0;
            for (int i = 0; i < Variables.Count; ++i)
            {
                Variables[i].SetAtStart();
            }
        }

        // Navigate to next element
        public override bool Next()
        {
            if (_navigation_index >= Variables.Count - 1)
            {
                return false;
            }

            _navigation_index++;
            return true;
        }

        // find a variable by its name
        public fgVariable FindVariable(string variable)
        {
            // Returns the first variable whose name matches exactly, or null when none does.
            for (int i = 0; i < Variables.Count; ++i)
            {
                if (Variables[i].Name == variable)
                {
                    return Variables[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the matched variable's ToString, or an empty string instead of null on a miss.
        /// </summary>
        public string FindValueSafe(string variable)
        {
            fgVariable var = FindVariable(variable);

            if (var != null)
            {
                return var.ToString();            
            }

            return "";
        }

        public override bool Prev()
        {
            if (_navigation_index <= 0)
            {
                return false;
            }

            _navigation_index--;
            return true;
        }

        // Get current element value
        public override fgVariable CurVar()
        {
            // An empty list has no current element, so null is returned rather than indexing into
            // it.
            if (Variables.Count == 0)
            {
                return null;
            }

            return Variables[_navigation_index]; 
        }

        public override bool IsAtStart()
        {
            if (Variables.Count == 0)
            {
                return true;
            }

            // A list counts as at start only when its own first child is also at start, which
            // carries the check through nested lists.
            return (_navigation_index == 0 && Variables[0].IsAtStart() == true);
        }

        public override bool IsAtEnd()
        {
            if (Variables.Count == 0)
            {
                return true;
            }

            // Likewise, a list is at end only when the last child also reports being at end.
            return (_navigation_index == Variables.Count - 1 && Variables[_navigation_index].IsAtEnd() == true);
        }

        // string cast
        public override String ToString()
        {
            return "fgListVariables (" + Variables.Count + " elems)";
        }
    }
}
