/*
 * Read-only snapshot that combines whether code review email triggering is enabled with the
 * review's subscription info, and exposes both without null checks at the call site.
 */
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.CodeReview
{
    public class SubscriptionStatus
    {
        public bool IsCodeReviewEmailTriggerEnabled
        {
            get { return mIsCodeReviewEmailTriggerEnabled; }
        }

        public bool IsSubscribed
        {
            // A null subscription info counts as not subscribed, and so does a reason of None.
            get { return mReviewSubscriptionInfo != null
                    && mReviewSubscriptionInfo.Reason != ObjectSubscriptionReason.None; }
        }

        public ObjectSubscriptionReason SubscriptionReason
        {
            // Null info reports None, so callers never get a null info dereference from this
            // property.
            get { return mReviewSubscriptionInfo == null
                    ? ObjectSubscriptionReason.None
                    : mReviewSubscriptionInfo.Reason; }
        }

        public SubscriptionStatus(
            bool isCodeReviewEmailTriggerEnabled,
            ObjectSubscriptionInfo reviewSubscriptionInfo)
        {
            mIsCodeReviewEmailTriggerEnabled = isCodeReviewEmailTriggerEnabled;
            mReviewSubscriptionInfo = reviewSubscriptionInfo;
        }

        readonly bool mIsCodeReviewEmailTriggerEnabled;
        readonly ObjectSubscriptionInfo mReviewSubscriptionInfo;
    }
}
