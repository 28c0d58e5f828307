// Stand-in for MovedCodeReviewEntry of the client core (Codice.CM.Common): the entry of a moved item in a diff.
namespace Codice.CM.Common
{
    public class MovedCodeReviewEntry : DiffViewEntry
    {
        public string MovedFromPath;
    }
}
