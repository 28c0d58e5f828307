/*
 * Immutable pair of a parameter's type text and its name.
 */
namespace Codice.CM.SemanticMerge
{
    public class FormalParameter
    {
        public string Type { get; private set; }
        public string Name { get; private set; }

        public FormalParameter(string type, string name)
        {
            Type = type;
            Name = name;
        }
    }
}
