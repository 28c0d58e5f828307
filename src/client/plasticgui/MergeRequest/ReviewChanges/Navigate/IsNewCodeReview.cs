/*
 * Process-wide flag with a setter and getter; it is false until Set is called.
 */
namespace PlasticGui.WorkspaceWindow.MergeRequest
{
    public static class IsNewCodeReview
    {
        public static void Set(bool value)
        {
            mbIsNewCodeReview = value;
        }

        public static bool Check()
        {
            return mbIsNewCodeReview;
        }

        static bool mbIsNewCodeReview;
    }
}
