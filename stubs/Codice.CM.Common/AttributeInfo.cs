// Stand-in for AttributeInfo of the client core (Codice.CM.Common), which is not part of this project.
namespace Codice.CM.Common
{
    public class AttributeInfo : RepObjectInfo
    {
        public string Name;
    }
}
