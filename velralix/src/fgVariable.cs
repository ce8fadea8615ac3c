/*
 * Base for named values that can also be walked like a sequence. By default a value acts as a
 * one-element sequence: it is both at start and at end, cannot step, and returns itself as the
 * current element.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace velralix
{
    public abstract class fgVariable
    {
        public string Name = "";

        // to string function
        public abstract string ToString();

        // push to start of the list
        public virtual void SetAtStart() { }        
        public virtual bool Prev() { return false; }
        public virtual bool Next() { return false; }
        public virtual fgVariable CurVar() { return this; }
        public virtual bool IsAtEnd() { return true; }
        public virtual bool IsAtStart() { return true; }
    }
}
