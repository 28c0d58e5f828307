// Stand-in for the product's repository server (Codice.CM.Server): the code reviews (merge requests) of every
// repository, with their comments, reviewers and users' e-mail subscriptions.
using System;
using System.Collections.Generic;

using Codice.CM.Common;

namespace Codice.CM.Server
{
    public class CodeReviewStore
    {
        public static CodeReviewStore Get()
        {
            return mInstance;
        }

        public ReviewInfo CreateReview(RepositoryInfo repInfo, ReviewInfo review)
        {
            lock (mLock)
            {
                review.Id = ++mLastId;
                review.GUID = Guid.NewGuid();
                review.RepId = repInfo.Id;
                review.Owner = CurrentUser().Data;
                review.LocalTimeStamp = DateTime.Now;
                review.UtcModifiedTimeStamp = review.LocalTimeStamp.ToUniversalTime();
                review.Reviewers = new List<CodeReviewerInfo>();

                mReviews.Add(Key(repInfo, review.Id), review);
                return review;
            }
        }

        public void DeleteReview(RepositoryInfo repInfo, long reviewId)
        {
            lock (mLock)
            {
                GetReview(repInfo, reviewId);
                mReviews.Remove(Key(repInfo, reviewId));
                mComments.RemoveAll(comment => comment.ReviewId == reviewId);
            }
        }

        public List<ReviewInfo> GetReviews(RepositoryInfo repInfo)
        {
            lock (mLock)
            {
                string prefix = Key(repInfo, string.Empty);
                List<ReviewInfo> result = new List<ReviewInfo>();

                foreach (KeyValuePair<string, ReviewInfo> review in mReviews)
                {
                    if (review.Key.StartsWith(prefix))
                        result.Add(review.Value);
                }

                return result;
            }
        }

        public ReviewInfo GetReview(RepositoryInfo repInfo, long reviewId)
        {
            lock (mLock)
            {
                ReviewInfo result;
                if (!mReviews.TryGetValue(Key(repInfo, reviewId), out result))
                    throw new InvalidOperationException(string.Format(
                        "The code review {0} does not exist in the repository '{1}'.",
                        reviewId, repInfo.Name));
                return result;
            }
        }

        public long CreateComment(
            RepositoryInfo repInfo, long reviewId, long parentCommentId, string text,
            CodeReviewCommentType type, long revisionId, string locationSpec, long changesetId)
        {
            lock (mLock)
            {
                GetReview(repInfo, reviewId);

                CodeReviewCommentInfo comment = new CodeReviewCommentInfo();
                comment.Id = ++mLastId;
                comment.ReviewId = reviewId;
                comment.ParentCommentId = parentCommentId;
                comment.Comment = text;
                comment.Type = type;
                comment.RevisionId = revisionId;
                comment.LocationSpec = locationSpec;
                comment.ChangesetId = changesetId;
                comment.AppliedInChangesetId = -1;
                comment.Owner = CurrentUser();
                comment.LocalTimeStamp = DateTime.Now;
                comment.LocalModifiedTimeStamp = comment.LocalTimeStamp;
                comment.UtcTimeStamp = comment.LocalTimeStamp.ToUniversalTime();
                comment.RepId = repInfo.Id;

                mComments.Add(comment);
                return comment.Id;
            }
        }

        public long ReplyComment(
            RepositoryInfo repInfo, long parentCommentId, string text, CodeReviewCommentType type)
        {
            CodeReviewCommentInfo parent = GetComment(parentCommentId);

            return CreateComment(
                repInfo, parent.ReviewId, parentCommentId, text, type,
                parent.RevisionId, parent.LocationSpec, parent.ChangesetId);
        }

        public List<CodeReviewCommentInfo> GetComments(long reviewId)
        {
            lock (mLock)
            {
                return mComments.FindAll(comment => comment.ReviewId == reviewId);
            }
        }

        public CodeReviewCommentInfo GetComment(long commentId)
        {
            lock (mLock)
            {
                CodeReviewCommentInfo result = mComments.Find(comment => comment.Id == commentId);

                if (result == null)
                    throw new InvalidOperationException(string.Format(
                        "The review comment {0} does not exist.", commentId));

                return result;
            }
        }

        public ReviewCommentInfo EditComment(CodeReviewCommentInfo edited)
        {
            lock (mLock)
            {
                CodeReviewCommentInfo comment = GetComment(edited.Id);
                comment.Comment = edited.Comment;
                comment.Type = edited.Type;
                comment.LocalModifiedTimeStamp = DateTime.Now;

                ReviewCommentInfo result = new ReviewCommentInfo();
                result.Id = comment.Id;
                result.Comment = comment.Comment;
                result.Type = comment.Type;
                return result;
            }
        }

        public void DeleteComment(long commentId)
        {
            lock (mLock)
            {
                mComments.Remove(GetComment(commentId));
            }
        }

        public List<CodeReviewerInfo> GetReviewers(RepositoryInfo repInfo, long reviewId)
        {
            lock (mLock)
            {
                return new List<CodeReviewerInfo>(GetReview(repInfo, reviewId).Reviewers);
            }
        }

        public CodeReviewerInfo AddReviewer(RepositoryInfo repInfo, long reviewId, SEID reviewer)
        {
            lock (mLock)
            {
                ReviewInfo review = GetReview(repInfo, reviewId);

                if (reviewer == null || string.IsNullOrEmpty(reviewer.Data))
                    throw new InvalidOperationException("The reviewer is not a known user.");

                CodeReviewerInfo result = FindReviewer(review, reviewer);
                if (result != null)
                    throw new InvalidOperationException(string.Format(
                        "{0} already reviews the code review {1}.", reviewer.Data, reviewId));

                result = new CodeReviewerInfo();
                result.Reviewer = reviewer;
                result.Status = CodeReviewStatus.Pending;
                review.Reviewers.Add(result);

                AddTimelineComment(repInfo, reviewId,
                    TimelineCommentSpec.BuildRequestedReviewFromComment(reviewer.Data));
                return result;
            }
        }

        public void RemoveReviewer(RepositoryInfo repInfo, long reviewId, SEID reviewer)
        {
            lock (mLock)
            {
                ReviewInfo review = GetReview(repInfo, reviewId);
                review.Reviewers.Remove(GetReviewer(review, reviewer));

                AddTimelineComment(repInfo, reviewId,
                    TimelineCommentSpec.BuildRemovedRequestedReviewFromComment(reviewer.Data));
            }
        }

        public CodeReviewerInfo UpdateReviewer(
            RepositoryInfo repInfo, long reviewId, SEID reviewer, CodeReviewStatus status)
        {
            lock (mLock)
            {
                ReviewInfo review = GetReview(repInfo, reviewId);

                CodeReviewerInfo result = FindReviewer(review, reviewer);
                if (result == null)
                    result = AddReviewer(repInfo, reviewId, reviewer);

                result.Status = status;
                review.StatusId = (int)GetReviewStatus(review.Reviewers);
                review.UtcModifiedTimeStamp = DateTime.UtcNow;
                return result;
            }
        }

        public ObjectSubscriptionInfo GetSubscription(
            RepId repId, ObjectType objectType, long objectId, SEID user)
        {
            lock (mLock)
            {
                return mSubscriptions.Find(subscription =>
                    subscription.ObjectType == objectType &&
                    subscription.ObjectId == objectId &&
                    subscription.User.Equals(user) &&
                    mSubscriptionRepIds[subscription].Equals(repId));
            }
        }

        public ObjectSubscriptionInfo SetSubscription(
            RepId repId, ObjectType objectType, long objectId,
            ObjectSubscriptionReason reason, SEID user, bool bCreate)
        {
            lock (mLock)
            {
                ObjectSubscriptionInfo result = GetSubscription(repId, objectType, objectId, user);

                if (result == null && !bCreate)
                    throw new InvalidOperationException(string.Format(
                        "{0} has no subscription to the object {1}.", user.Data, objectId));

                if (result != null && bCreate)
                    throw new InvalidOperationException(string.Format(
                        "{0} is already subscribed to the object {1}.", user.Data, objectId));

                if (result == null)
                {
                    result = new ObjectSubscriptionInfo();
                    result.ObjectType = objectType;
                    result.ObjectId = objectId;
                    result.User = user;
                    mSubscriptions.Add(result);
                    mSubscriptionRepIds.Add(result, repId);
                }

                result.Reason = reason;
                return result;
            }
        }

        public void EditTitle(RepositoryInfo repInfo, long reviewId, string title)
        {
            lock (mLock)
            {
                ReviewInfo review = GetReview(repInfo, reviewId);
                AddTimelineComment(repInfo, reviewId,
                    TimelineCommentSpec.BuildRenamedTitleComment(review.Title, title));
                review.Title = title;
            }
        }

        public void EditDestination(RepositoryInfo repInfo, long reviewId, long branchId)
        {
            lock (mLock)
            {
                ReviewInfo review = GetReview(repInfo, reviewId);
                AddTimelineComment(repInfo, reviewId,
                    TimelineCommentSpec.BuildChangedMergeRequestDestinationComment(
                        review.MergeDestinationBranchId, branchId));
                review.MergeDestinationBranchId = branchId;
            }
        }

        public void EditStatus(
            RepositoryInfo repInfo, long reviewId, MergeRequestStatus status, long mergeChangesetId)
        {
            lock (mLock)
            {
                ReviewInfo review = GetReview(repInfo, reviewId);
                AddTimelineComment(repInfo, reviewId,
                    TimelineCommentSpec.BuildMergeRequestStatusComment(
                        review.MergeRequestStatus, status, mergeChangesetId));
                review.MergeRequestStatus = status;
                review.MergeChangesetId = mergeChangesetId;
                review.UtcModifiedTimeStamp = DateTime.UtcNow;
            }
        }

        static CodeReviewStatus GetReviewStatus(List<CodeReviewerInfo> reviewers)
        {
            if (reviewers.Exists(reviewer => reviewer.Status == CodeReviewStatus.Rejected))
                return CodeReviewStatus.Rejected;

            if (reviewers.TrueForAll(reviewer => reviewer.Status == CodeReviewStatus.Approved))
                return CodeReviewStatus.Approved;

            return CodeReviewStatus.Pending;
        }

        void AddTimelineComment(RepositoryInfo repInfo, long reviewId, string text)
        {
            CreateComment(repInfo, reviewId, -1, text, CodeReviewCommentType.StatusChange, -1, "-1", -1);
        }

        CodeReviewerInfo GetReviewer(ReviewInfo review, SEID reviewer)
        {
            CodeReviewerInfo result = FindReviewer(review, reviewer);

            if (result == null)
                throw new InvalidOperationException(string.Format(
                    "{0} does not review the code review {1}.", reviewer.Data, review.Id));

            return result;
        }

        static CodeReviewerInfo FindReviewer(ReviewInfo review, SEID reviewer)
        {
            return review.Reviewers.Find(info => info.Reviewer.Equals(reviewer));
        }

        static SEID CurrentUser()
        {
            return RepositoryServer.Get().GetCurrentUser();
        }

        static string Key(RepositoryInfo repInfo, object reviewId)
        {
            return string.Format("{0}|{1}|{2}", repInfo.Server.ToLowerInvariant(), repInfo.Id.Id, reviewId);
        }

        long mLastId;

        readonly Dictionary<string, ReviewInfo> mReviews = new Dictionary<string, ReviewInfo>();
        readonly List<CodeReviewCommentInfo> mComments = new List<CodeReviewCommentInfo>();
        readonly List<ObjectSubscriptionInfo> mSubscriptions = new List<ObjectSubscriptionInfo>();
        readonly Dictionary<ObjectSubscriptionInfo, RepId> mSubscriptionRepIds =
            new Dictionary<ObjectSubscriptionInfo, RepId>();
        readonly object mLock = new object();

        static readonly CodeReviewStore mInstance = new CodeReviewStore();
    }
}
