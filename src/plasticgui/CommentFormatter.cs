/*
 * Flattens a comment to one line: "a\r\nb" becomes "a b", and null or empty gives an empty string.
 */
namespace PlasticGui
{
    public static class CommentFormatter
    {
        public static string GetFormattedComment(string comment)
        {
            if (string.IsNullOrEmpty(comment))
                return string.Empty;

            return comment.Replace('\n',' ')
                          .Replace("\r", "");
        }
    }
}
