// Stand-in for CodeReviewXlinkData of the client core (Codice.CM.Common), which is not part of this project.
namespace Codice.CM.Common
{
    public class CodeReviewXlinkData : CodeReviewData
    {
        public string XlinkData;
        public System.Guid XlinkGUID;
    }
}
