/*
 * Builds a link to a code review or merge request by appending a section name and the review id to
 * the repository link, optionally adding a Gluon UI query.
 */
using Codice.CM.Common;
using PlasticGui.WorkspaceWindow.Home.Repositories;

namespace PlasticGui.WorkspaceWindow.MergeRequest
{
    public static class GetCodeReviewPlasticLink
    {
        /// <summary>
        /// Code review variant: same as the four-argument overload with isMergeRequest false.
        /// </summary>
        public static string From(RepositorySpec repSpec, long reviewId, bool isGluon)
        {
            return From(repSpec, reviewId, isGluon, false);
        }

        public static string From(RepositorySpec repSpec, long reviewId, bool isGluon, bool isMergeRequest)
        {
            // E.g. repository link L, id 7, merge request and Gluon give
            // L/merge-requests/7?ui=gluon; without those flags, L/code-reviews/7.
            string result = GetRepositoryPlasticLink.FromRepositorySpec(repSpec, false) + "/" +
                (isMergeRequest ? MERGE_REQUESTS : CODE_REVIEWS) + "/" + reviewId;

            if (isGluon)
                result += GLUON_QUERY;

            return result;
        }

        const string CODE_REVIEWS = "code-reviews";
        const string MERGE_REQUESTS = "merge-requests";
        const string GLUON_QUERY = "?ui=gluon";
    }
}
