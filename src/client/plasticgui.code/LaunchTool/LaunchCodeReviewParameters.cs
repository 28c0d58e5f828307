/*
 * Turns a code-review link into the parameters for opening the review window. The review id and an
 * optional tab name come from fixed path segments of the URI; the repository spec is derived from
 * the URI, and then the repository and the review are fetched from the server. Failures in those
 * steps are logged instead of thrown, and a missing repository or review then raises CmException
 * "DOES_NOT_EXIST".
 */
using System;

using Codice.CM.Common;
using Codice.LogWrapper;

namespace PlasticGui
{
    public class LaunchCodeReviewParameters
    {
        public class WindowParameters
        {
            public RepositorySpec RepSpec;
            public RepositoryInfo RepInfo;
            public ReviewInfo ReviewInfo;
            public ReviewTab ReviewTab;
        }

        public enum ReviewTab
        {
            Conversation = 0,
            ReviewChanges = 1,
        }

        public static WindowParameters FromPlasticLink(string plasticlink)
        {
            Uri uri = new Uri(plasticlink);

            RepositoryInfo repInfo = null;

            RepositorySpec repSpec = null;

            ReviewInfo reviewInfo = null;

            ReviewTab reviewTab = ReviewTab.Conversation;

            // Uri.Segments keeps each segment's trailing slash, so "42/" must be trimmed to "42".
            // This parse sits outside the try block, so a non-numeric id throws straight to the
            // caller.
            long reviewId = Convert.ToInt64(uri.Segments[REVIEW_ID_INDEX].TrimEnd('/'));

            try
            {
                repSpec = CreateRepSpecFromUri.GetRepSpecFromUri(uri);
                repInfo = Plastic.API.GetRepositoryInfo(repSpec);

                reviewInfo = Plastic.API.GetReview(repSpec, reviewId);

                // The tab segment is optional and parsed case-insensitively, so "reviewchanges"
                // maps to ReviewChanges. If this parse fails after both lookups succeeded, the
                // error is only logged and the window opens on Conversation.
                if (uri.Segments.Length > REVIEW_TAB_INDEX)
                {
                    reviewTab = (ReviewTab)Enum.Parse(typeof(ReviewTab), uri.Segments[REVIEW_TAB_INDEX], true);
                }
            }
            catch (Exception ex)
            {
                mLog.ErrorFormat("Cannot resolve code review id {0}: {1}", plasticlink, ex.Message);
                mLog.DebugFormat(ex.StackTrace);
            }

            if (repInfo == null)
                throw new CmException("DOES_NOT_EXIST", new[]{"Repository " + plasticlink});

            if (reviewInfo == null)
                throw new CmException("DOES_NOT_EXIST", new[]{"Code review " + plasticlink});

            return new WindowParameters()
            {
                RepSpec = repSpec,
                RepInfo = repInfo,
                ReviewInfo = reviewInfo,
                ReviewTab = reviewTab
            };
        }

        static readonly ILog mLog = LogManager.GetLogger("LaunchCodeReviewParameters");
        static readonly int REVIEW_ID_INDEX = 4;
        static readonly int REVIEW_TAB_INDEX = 5;
    }
}
