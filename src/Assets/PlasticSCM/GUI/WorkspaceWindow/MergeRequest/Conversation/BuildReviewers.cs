/*
 * Builds Reviewer entries from code reviewer infos, resolving each reviewer's display name on the
 * server and marking the reviewer whose SEID equals owner as author. Null or empty input gives an
 * empty list, never null.
 */
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.Client.BaseCommands;

namespace PlasticGui.WorkspaceWindow.MergeRequest.Conversation
{
    public class BuildReviewers
    {
        public static List<Reviewer> From(
            string server, 
            SEID owner, 
            List<CodeReviewerInfo> reviewerInfos)
        {
            List<Reviewer> reviewers = new List<Reviewer>();

            if (reviewerInfos == null || reviewerInfos.Count == 0)
                return reviewers;

            foreach (CodeReviewerInfo info in reviewerInfos)
            {
                reviewers.Add(new Reviewer(
                    info, 
                    Plastic.API.GetUserName(server, info.Reviewer),
                    info.Reviewer.Equals(owner)));
            }

            return reviewers;
        }
    }
}
