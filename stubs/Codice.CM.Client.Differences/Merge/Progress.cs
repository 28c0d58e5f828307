// Stand-in for the product's text merge library (Codice.CM.Client.Differences.Merge): the progress
// of a merge of many files given to the merge tool ("current/total").
namespace Codice.CM.Client.Differences.Merge
{
    public class Progress
    {
        public Progress(string progress)
        {
            mProgress = progress;
        }

        public string GetTotalString()
        {
            return mProgress;
        }

        readonly string mProgress;
    }
}
