/*
 * Holds one string name and value pair; the parameterless constructor leaves both null.
 */
namespace velralix
{
    public class fgTextVariables
    {
        public string Name;

        public string Value;

        public fgTextVariables()
        {
            return;
        }

        public fgTextVariables(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }
}
