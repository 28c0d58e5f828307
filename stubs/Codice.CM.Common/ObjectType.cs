// Stand-in for ObjectType of the client core (Codice.CM.Common), which is not part of this project.
namespace Codice.CM.Common
{
    public enum ObjectType
    {
        Branch,
        Changeset,
        CodeReview,
        File,
        Label
    }
}
