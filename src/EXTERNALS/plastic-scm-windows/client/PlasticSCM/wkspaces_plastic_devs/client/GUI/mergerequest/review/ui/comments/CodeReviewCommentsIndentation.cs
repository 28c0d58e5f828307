/*
 * Turns a flat list of review comments into display order and pairs each comment with an indent
 * level. Build first calls BuildParentCache. That method splits out the root comments (parent id
 * below 1) and groups every reply under its parent id, sorting each group by UTC timestamp. Then,
 * for each root in input order, IndentReplies walks that root's reply tree breadth-first. It
 * inserts each reply right after its parent in the one shared result list. A reply whose parent id
 * names no comment in the input is never reached, so it is left out of the result.
 */
using System;
using System.Collections.Generic;

using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.MergeRequest.ReviewChanges.Comments
{
    public static class CodeReviewCommentsIndentation
    {
        public static List<CodeReviewCommentIndented> Build(List<CodeReviewCommentInfo> comments)
        {
            List<CodeReviewCommentInfo> rootComments;
            Dictionary<long, List<CodeReviewCommentInfo>> parentCache = BuildParentCache(
                comments, out rootComments);

            List<CodeReviewCommentIndented> result = new List<CodeReviewCommentIndented>();
            foreach (CodeReviewCommentInfo root in rootComments)
            {
                IndentReplies(root, parentCache, result);
            }

            return result;
        }

        static Dictionary<long, List<CodeReviewCommentInfo>> BuildParentCache(
            List<CodeReviewCommentInfo> comments,
            out List<CodeReviewCommentInfo> rootComments)
        {
            rootComments = new List<CodeReviewCommentInfo>();
            Dictionary<long, List<CodeReviewCommentInfo>> parentCache =
                new Dictionary<long, List<CodeReviewCommentInfo>>();

            foreach (CodeReviewCommentInfo comment in comments)
            {
                // Ids below 1 mark a root. NewCodeReviewComment.ID is -1, so an unsaved top-level
                // comment lands here as a root.
                if (comment.ParentCommentId < 1)
                {
                    rootComments.Add(comment);
                    continue;
                }

                List<CodeReviewCommentInfo> parsedComments;

                if (!parentCache.TryGetValue(comment.ParentCommentId,
                    out parsedComments))
                {
                    parsedComments = new List<CodeReviewCommentInfo>();
                    parentCache.Add(comment.ParentCommentId, parsedComments);
                }

                parsedComments.Add(comment);
            }

            CodeReviewCommentDateComparer comparer =
                new CodeReviewCommentDateComparer();

            foreach (List<CodeReviewCommentInfo> parsedComments in parentCache.Values)
            {
                // Sorts oldest first. List.Sort is not stable, so replies with equal timestamps
                // may come out in either order.
                parsedComments.Sort(comparer);
            }

            return parentCache;
        }

        static void IndentReplies(
            CodeReviewCommentInfo rootComment,
            Dictionary<long, List<CodeReviewCommentInfo>> parentCache,
            List<CodeReviewCommentIndented> result)
        {
            CodeReviewCommentIndented commentInfoToParse =
                new CodeReviewCommentIndented(rootComment, 0);

            result.Add(commentInfoToParse);

            Queue<CodeReviewCommentIndented> pendingComments =
                new Queue<CodeReviewCommentIndented>();

            pendingComments.Enqueue(commentInfoToParse);

            while (pendingComments.Count > 0)
            {
                commentInfoToParse = pendingComments.Dequeue();

                List<CodeReviewCommentInfo> children;

                if (!parentCache.TryGetValue(
                    commentInfoToParse.Comment.Id,
                    out children))
                    continue;

                // The parent's position is looked up on each pass because earlier insertions shift
                // it.
                int nIdx = result.IndexOf(commentInfoToParse);

                // A lone reply stays at its parent's indent, so a chain of single replies reads as
                // a flat thread. Only a fork into several replies adds a level.
                if (children.Count == 1)
                {
                    CodeReviewCommentIndented comment =
                        new CodeReviewCommentIndented(
                            children[0], commentInfoToParse.Indent);

                    result.Insert(++nIdx, comment);

                    // Only comments that have replies are queued; a leaf would just hit the
                    // continue above.
                    if (parentCache.ContainsKey(comment.Comment.Id))
                        pendingComments.Enqueue(comment);

                    continue;
                }

                // Walking backwards while inserting at ++nIdx puts children[Count-1] right after
                // the parent. For replies sorted a, b, c the result reads parent, c, b, a.
                for (int i = children.Count - 1; i >= 0; i--)
                {
                    CodeReviewCommentIndented comment =
                        new CodeReviewCommentIndented(
                            children[i], commentInfoToParse.Indent + 1);

                    result.Insert(++nIdx, comment);

                    if (parentCache.ContainsKey(comment.Comment.Id))
                        pendingComments.Enqueue(comment);
                }
            }
        }

        /// <summary>
        /// Orders comments by UtcTimeStamp, ascending, for BuildParentCache.
        /// </summary>
        class CodeReviewCommentDateComparer : IComparer<CodeReviewCommentInfo>
        {
            int IComparer<CodeReviewCommentInfo>.Compare(
                CodeReviewCommentInfo x, CodeReviewCommentInfo y)
            {
                return DateTime.Compare(x.UtcTimeStamp, y.UtcTimeStamp);
            }
        }
    }
}
