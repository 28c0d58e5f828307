/*
 * Treats a string as a code review link only when it passes the general plastic link check and
 * contains the code-reviews path text anywhere.
 */
namespace PlasticGui.WorkspaceWindow.CodeReview
{
    public static class IsCodeReviewPlasticLink
    {
        const string CODE_REVIEW_TEXT = "/code-reviews";

        public static bool ForId(string plasticlink)
        {
            return IsPlasticLink.Check(plasticlink)
                && plasticlink.Contains(CODE_REVIEW_TEXT);
        }
    }
}
