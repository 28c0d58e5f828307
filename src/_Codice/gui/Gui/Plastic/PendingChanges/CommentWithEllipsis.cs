/*
 * Shortens a comment for display. The comment is trimmed first; one of up to 100 characters is
 * returned unchanged, while a longer one keeps its first 47 and last 47 characters around "...".
 */
using System.Text;

namespace PlasticGui.WorkspaceWindow.PendingChanges
{
    public static class CommentWithEllipsis
    {
        public static string Get(string comment)
        {
            comment = comment.Trim();

            if (comment.Length <= COMMENT_VISIBLE_LENGTH)
                return comment;

            return EllipsisString(comment);
        }

        static string EllipsisString(string fullComment)
        {
            // 50 minus the three-character ellipsis gives 47 per side; for example, a
            // 250-character comment becomes 47 + 3 + 47 = 97 characters.
            int ellipsisHalfLength = 50 - cEllipsis.Length;
            StringBuilder sb = new StringBuilder(COMMENT_VISIBLE_LENGTH);
            sb.Append(fullComment.Substring(0, ellipsisHalfLength));
            sb.Append(cEllipsis);
            sb.Append(fullComment.Substring(fullComment.Length - ellipsisHalfLength));

            return sb.ToString();
        }
        const int COMMENT_VISIBLE_LENGTH = 100;
        const string cEllipsis = "...";
    }
}
