// Stand-in for AttributeInfo of the client core (Codice.CM.Common), which is not part of this project.
namespace Codice.CM.Common
{
    public class AttributeInfo
    {
        public RepId RepId;

        public string Name;

        public string Comment;

        public long Id;
    }
}
