// Stand-in for TimelineCommentSpec of the client core (Codice.CM.Common): the text of the timeline comments a review
// keeps (description, status changes, requested reviewers), built and read back.
namespace Codice.CM.Common
{
    public static class TimelineCommentSpec
    {
        public static string BuildDescriptionComment(string description)
        {
            return DESCRIPTION + description;
        }

        public static bool IsDescription(string comment)
        {
            return comment != null && comment.StartsWith(DESCRIPTION);
        }

        public static string GetDescriptionData(string comment)
        {
            return comment.Substring(DESCRIPTION.Length);
        }

        const string DESCRIPTION = "description:";
    }
}
