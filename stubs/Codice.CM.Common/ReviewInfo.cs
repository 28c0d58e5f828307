// Stand-in for ReviewInfo of the client core (Codice.CM.Common), which is not part of this project.
namespace Codice.CM.Common
{
    public class ReviewInfo
    {
        public long Id;

        public string Title;
    }
}
