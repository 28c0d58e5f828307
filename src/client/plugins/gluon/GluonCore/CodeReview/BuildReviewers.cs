/*
 * Turns a review's reviewer records into Reviewer entries in the same order. It resolves each
 * display name with one Plastic.API.GetUserName call per entry and flags as author each reviewer
 * whose SEID equals the owner. Null or empty input gives an empty list.
 */
using System.Collections.Generic;

using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.CodeReview
{
    internal class BuildReviewers
    {
        internal static List<Reviewer> From(
            string server, SEID owner, List<CodeReviewerInfo> reviewerInfos)
        {
            List<Reviewer> reviewers = new List<Reviewer>();

            if (reviewerInfos == null || reviewerInfos.Count == 0)
                return reviewers;

            foreach (CodeReviewerInfo reviewerInfo in reviewerInfos)
            {
                reviewers.Add(new Reviewer(
                    reviewerInfo,
                    Plastic.API.GetUserName(server, reviewerInfo.Reviewer),
                    reviewerInfo.Reviewer.Equals(owner)));
            }

            return reviewers;
        }
    }
}
