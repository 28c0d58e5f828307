/*
 * Accepts a string only if it passes the general link check and contains the code review or merge
 * request path segment.
 */
namespace PlasticGui.WorkspaceWindow.MergeRequest
{
    public static class IsCodeReviewPlasticLink
    {
        public static bool ForId(string plasticlink)
        {
            if (!IsPlasticLink.Check(plasticlink))
                return false;

            return plasticlink.Contains(CODE_REVIEWS_TEXT) ||
                plasticlink.Contains(MERGE_REQUESTS_TEXT);
        }

        const string CODE_REVIEWS_TEXT = "/code-reviews";
        const string MERGE_REQUESTS_TEXT = "/merge-requests";
    }
}
