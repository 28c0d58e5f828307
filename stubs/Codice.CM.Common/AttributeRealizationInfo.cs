// Stand-in for AttributeRealizationInfo of the client core (Codice.CM.Common), which is not part of this project.
namespace Codice.CM.Common
{
    public class AttributeRealizationInfo
    {
        public RepId RepId;

        public ObjectInfo SourceObject;

        public long IdAttribute;

        public string AttributeName;

        public string Value;
    }
}
