/*
 * Turns a flat list of comments into display order, giving each one an indent level. Roots sit at
 * indent 0, and the other comments are grouped by parent id, each group sorted by UtcTimeStamp.
 * Each root is then expanded breadth-first, inserting replies right after their parent, so every
 * thread stays contiguous. Replies whose parent is not in the list are never reached and are left
 * out.
 */
using System.Collections.Generic;

using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.CodeReview.ReviewChanges.Comments
{
    public static class CodeReviewCommentsIndentation
    {
        public static List<CodeReviewCommentIndented> Build(
            List<CodeReviewCommentInfo> comments)
        {
            List<CodeReviewCommentInfo> rootComments;
            Dictionary<long, List<CodeReviewCommentInfo>> parentCache =
                BuildParentCache(comments, out rootComments);

            List<CodeReviewCommentIndented> result = new List<CodeReviewCommentIndented>();

            foreach (CodeReviewCommentInfo rootComment in rootComments)
            {
                IndentReplies(rootComment, parentCache, result);
            }

            return result;
        }

        static Dictionary<long, List<CodeReviewCommentInfo>> BuildParentCache(
            List<CodeReviewCommentInfo> comments, out List<CodeReviewCommentInfo> rootComments)
        {
            rootComments = new List<CodeReviewCommentInfo>();

            Dictionary<long, List<CodeReviewCommentInfo>> result =
                new Dictionary<long, List<CodeReviewCommentInfo>>();

            foreach (CodeReviewCommentInfo comment in comments)
            {
                // Both 0 and -1 mean no parent, so new top-level comments and timeline entries
                // become roots.
                if (comment.ParentCommentId < 1)
                {
                    rootComments.Add(comment);
                    continue;
                }

                List<CodeReviewCommentInfo> parentChildren;

                if (!result.TryGetValue(
                    comment.ParentCommentId, out parentChildren))
                {
                    parentChildren = new List<CodeReviewCommentInfo>();
                    result.Add(comment.ParentCommentId, parentChildren);
                }

                parentChildren.Add(comment);
            }

            CodeReviewCommentDateComparer dateComparer =
                new CodeReviewCommentDateComparer();

            foreach (List<CodeReviewCommentInfo> commentChildren
                in result.Values)
            {
                commentChildren.Sort(dateComparer);
            }

            return result;
        }

        static void IndentReplies(
            CodeReviewCommentInfo rootComment,
            Dictionary<long, List<CodeReviewCommentInfo>> parentCache,
            List<CodeReviewCommentIndented> result)
        {
            CodeReviewCommentIndented current = new CodeReviewCommentIndented(rootComment, 0);
            result.Add(current);

            Queue<CodeReviewCommentIndented> toProcess = new Queue<CodeReviewCommentIndented>();
            toProcess.Enqueue(current);

            while (toProcess.Count > 0)
            {
                current = toProcess.Dequeue();

                List<CodeReviewCommentInfo> children;
                if (!parentCache.TryGetValue(current.Comment.Id, out children))
                    continue;

                // The parent's position is looked up again because earlier insertions move it. A
                // lone reply goes right under its parent at the same indent, continuing the thread
                // without stepping in.
                int parentIndex = result.IndexOf(current);
                if (children.Count == 1)
                {
                    CodeReviewCommentIndented child =
                        new CodeReviewCommentIndented(children[0], current.Indent);

                    result.Insert(++parentIndex, child);

                    // Only comments that have replies are queued, so leaves are never revisited.
                    if (parentCache.ContainsKey(child.Comment.Id))
                        toProcess.Enqueue(child);

                    continue;
                }

                // insert children, last child first
                for (int i = children.Count - 1; i >= 0; i--)
                {
                    // Walking the sorted children from last to first while parentIndex advances
                    // puts the newest first. Children A (older) and B (newer) under parent P end
                    // up as P, B, A, each one indent deeper than P.
                    CodeReviewCommentIndented child =
                        new CodeReviewCommentIndented(children[i], current.Indent + 1);

                    result.Insert(++parentIndex, child);

                    if (parentCache.ContainsKey(child.Comment.Id))
                        toProcess.Enqueue(child);
                }
            }
        }

        /// <summary>
        /// Orders by ascending UtcTimeStamp. Equal times compare as equal, and List.Sort does not
        /// keep their original order.
        /// </summary>
        class CodeReviewCommentDateComparer : IComparer<CodeReviewCommentInfo>
        {
            int IComparer<CodeReviewCommentInfo>.Compare(
                CodeReviewCommentInfo x, CodeReviewCommentInfo y)
            {
                return System.DateTime.Compare(x.UtcTimeStamp, y.UtcTimeStamp);
            }
        }
    }
}
