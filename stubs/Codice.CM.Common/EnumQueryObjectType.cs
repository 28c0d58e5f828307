// Stand-in for EnumQueryObjectType of the client core (Codice.CM.Common): the kind of objects a query returned.
namespace Codice.CM.Common
{
    public enum EnumQueryObjectType
    {
        Unknown,
        Branch,
        Changeset,
        Label,
        Shelf,
        AttributeType,
        Attribute,
        CodeReview,
        Revision,
        Repository
    }
}
