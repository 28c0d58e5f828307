/*
 * Turns a repository query object into the text shown in one named column of a query view, and
 * also handles row highlighting and reviewer name lookup for those views. Columns are matched by
 * comparing the identifier with localized column names, so callers must pass the localized header
 * text. The public GetColumnText first resolves the columns that every object shares. It then
 * dispatches on the runtime type to a private overload for branches, changesets, labels,
 * attributes, reviews or removed items, and any column that nothing matches gives an empty string.
 * Objects wrapped in ViewQueryResult.ExtendedRepObjectInfo are unwrapped by GetRepObjectInfo
 * before they are compared.
 */
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.Client.Common;

namespace PlasticGui.WorkspaceWindow.QueryViews
{
    public class RepObjectInfoView
    {
        /// <summary>
        /// Column identifiers are tested in order, so the shared columns (repository, comment,
        /// creator, creation date) take precedence over any type-specific overload that uses the
        /// same name. The type tests also run in order, so an object that passes several of them
        /// goes to the first. repSpec may be null for the repository column, but the creator lookup
        /// reads repSpec.Server.
        /// </summary>
        public static string GetColumnText(RepositorySpec repSpec,
            RepObjectInfo objectInfo,
            string columnIdentifier)
        {
            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.RepositoryColumn))
            {
                return repSpec == null ? string.Empty : repSpec.ToDisplayString();
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.CommentColumn))
            {
                return CommentFormatter.GetFormattedComment(objectInfo.Comment);
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.CreatedByColumn))
            {
                return Plastic.API.GetUserName(repSpec.Server, objectInfo.Owner);
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.CreationDateColumn))
            {
                // The configured output format is spliced into a composite format item: for a
                // configured format of dd/MM/yyyy the inner Format yields {0:dd/MM/yyyy}, which
                // the outer Format then applies to the local timestamp.
                string dateFormat = ClientConfig.Get().GetClientConfigData().FindOutputDateFormat;
                return string.Format(string.Format("{{0:{0}}}", dateFormat), objectInfo.LocalTimeStamp);
            }

            // Dispatch on the runtime type; an object of none of the listed types yields an empty
            // string for every column that is not shared.
            if (objectInfo is BranchInfo)
                return GetColumnText(
                    (BranchInfo) objectInfo,
                    columnIdentifier);

            if (objectInfo is ChangesetInfo)
                return GetColumnText(
                    (ChangesetInfo)objectInfo,
                    columnIdentifier);

            if (objectInfo is MarkerExtendedInfo)
                return GetColumnText(
                    (MarkerExtendedInfo)objectInfo,
                    columnIdentifier);

            if (objectInfo is AttributeInfo)
                return GetColumnText(
                    (AttributeInfo)objectInfo,
                    columnIdentifier);

            if (objectInfo is ReviewInfo)
                return GetColumnText(
                    repSpec,
                    (ReviewInfo)objectInfo,
                    columnIdentifier);

            if (objectInfo is RemovedRealizationInfo)
                return GetColumnText(
                    repSpec,
                    (RemovedRealizationInfo)objectInfo,
                    columnIdentifier);

            return string.Empty;
        }

        /// <summary>
        /// A null tag means nothing is highlighted. Otherwise both arguments are unwrapped to their
        /// RepObjectInfo, so a plain object and a wrapped one can match, and they match only when
        /// Equals holds and their GUIDs are also equal.
        /// </summary>
        public static bool IsHighlighted(object highlightedTag, object objectInfo)
        {
            if (highlightedTag == null)
                return false;

            RepObjectInfo highlightedRepObject = GetRepObjectInfo(highlightedTag);
            RepObjectInfo repObjectInfo = GetRepObjectInfo(objectInfo);

            return highlightedRepObject.Equals(repObjectInfo) &&
                highlightedRepObject.GUID.Equals(repObjectInfo.GUID);
        }

        /// <summary>
        /// There are three cases: no reviewer list but an assignee gives a one-element list with
        /// the assignee's name; a reviewer list gives one name per reviewer and ignores the
        /// assignee; having neither gives an empty list. Names are resolved on repSpec.Server, so
        /// repSpec must not be null whenever a name is looked up.
        /// </summary>
        public static List<string> GetReviewerNames(RepositorySpec repSpec, ReviewInfo reviewInfo)
        {
            if (reviewInfo.Reviewers == null &&
               reviewInfo.Assignee != null)
                return new List<string> {
                    Plastic.API.GetUserName(repSpec.Server, reviewInfo.Assignee) };

            if (reviewInfo.Reviewers != null)
                return reviewInfo.Reviewers.ConvertAll(delegate(CodeReviewerInfo reviewerInfo)
                {
                    return Plastic.API.GetUserName(repSpec.Server, reviewerInfo.Reviewer);
                });

            return new List<string>();
        }

        /// <summary>
        /// Rows from multi-repository results are unwrapped; any other argument must itself be a
        /// RepObjectInfo, because the cast throws otherwise.
        /// </summary>
        public static RepObjectInfo GetRepObjectInfo(object objectInfo)
        {
            if (objectInfo is ViewQueryResult.ExtendedRepObjectInfo)
            {
                return ((ViewQueryResult.ExtendedRepObjectInfo)objectInfo).RepObjectInfo;
            }

            return (RepObjectInfo)objectInfo;
        }

        static string GetColumnText(BranchInfo branchInfo, string columnIdentifier)
        {
            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.NameColumn))
            {
                return branchInfo.BranchName;
            }

            return string.Empty;
        }

        static string GetColumnText(ChangesetInfo csetInfo, string columnIdentifier)
        {
            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.NameColumn))
            {
                // The absolute value is shown, so a changeset id of -7 displays as 7.
                return Math.Abs(csetInfo.ChangesetId).ToString();
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.GuidColumn))
            {
                return csetInfo.GUID.ToString();
            }

            // Extended changesets add the branch column; the name and GUID columns have already
            // been resolved above.
            if (csetInfo is ChangesetExtendedInfo)
                return GetColumnText(
                    (ChangesetExtendedInfo)csetInfo,
                    columnIdentifier);

            return string.Empty;
        }

        static string GetColumnText(ChangesetExtendedInfo csetInfo, string columnIdentifier)
        {
            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.BranchColumn))
            {
                return csetInfo.BranchName;
            }

            return string.Empty;
        }

        static string GetColumnText(MarkerExtendedInfo labelInfo, string columnIdentifier)
        {
            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.NameColumn))
            {
                return labelInfo.Name;
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.ChangesetColumn))
            {
                // The label's changeset number, shown with its default ToString.
                return labelInfo.Changeset.ToString();
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.BranchColumn))
            {
                return labelInfo.BranchName;
            }

            return string.Empty;
        }

        static string GetColumnText(AttributeInfo attributeInfo, string columnIdentifier)
        {
            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.NameColumn))
            {
                return attributeInfo.Name;
            }

            return string.Empty;
        }

        static string GetColumnText(RepositorySpec repSpec,
             ReviewInfo reviewInfo,
             string columnIdentifier)
        {
            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.ReviewTitleColumn))
            {
                return CommentFormatter.GetFormattedComment(reviewInfo.Title);
            }

            if (columnIdentifier ==
                PlasticLocalization.GetString(PlasticLocalization.Name.MergeRequestStatusColumn))
            {
                // Each of the four known merge request states maps to its localized name; any
                // other value gives an empty cell.
                if (reviewInfo.MergeRequestStatus == MergeRequestStatus.Draft)
                    return PlasticLocalization.GetString(PlasticLocalization.Name.MergeRequestStatusDraft);

                if (reviewInfo.MergeRequestStatus == MergeRequestStatus.Open)
                    return PlasticLocalization.GetString(PlasticLocalization.Name.MergeRequestStatusOpen);

                if (reviewInfo.MergeRequestStatus == MergeRequestStatus.Closed)
                    return PlasticLocalization.GetString(PlasticLocalization.Name.MergeRequestStatusClosed);

                if (reviewInfo.MergeRequestStatus == MergeRequestStatus.Merged)
                    return PlasticLocalization.GetString(PlasticLocalization.Name.MergeRequestStatusMerged);

                return string.Empty;
            }

            if (columnIdentifier ==
                PlasticLocalization.GetString(PlasticLocalization.Name.ReviewStatusColumn))
            {
                // StatusId is an int, so it is compared with the enum values cast to int; an id
                // outside the three listed statuses gives an empty cell.
                if (reviewInfo.StatusId == (int)CodeReviewStatus.UnderReview)
                    return PlasticLocalization.GetString(PlasticLocalization.Name.UnderReview);

                if (reviewInfo.StatusId == (int)CodeReviewStatus.Reviewed)
                    return PlasticLocalization.GetString(PlasticLocalization.Name.Reviewed);

                if (reviewInfo.StatusId == (int)CodeReviewStatus.ReworkRequired)
                    return PlasticLocalization.GetString(PlasticLocalization.Name.ReworkRequired);

                return string.Empty;
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.ReviewersColumn))
            {
                // Names are joined with single spaces, so reviewers u1 and u2 display as "u1 u2",
                // and an empty list gives an empty string.
                return string.Join(" ", GetReviewerNames(repSpec, reviewInfo));
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.LastActivityColumn))
            {
                string dateFormat = ClientConfig.Get().GetClientConfigData().FindOutputDateFormat;
                // Uses the same format splicing as the creation date column, but on the last
                // modified time instead of the creation time.
                return string.Format(string.Format("{{0:{0}}}", dateFormat), reviewInfo.LocalModifiedTimeStamp);
            }

            return string.Empty;
        }

        static string GetColumnText(RepositorySpec repSpec,
            RemovedRealizationInfo removedInfo,
            string columnIdentifier)
        {
            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.ItemColumn))
                return removedInfo.CmPath;

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.LastEditedByColumn))
                return Plastic.API.GetUserName(repSpec.Server, removedInfo.Owner);

            // Unlike the shared creation date column, this uses the timestamp's default ToString
            // and not the configured output format.
            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.DateModifiedColumn))
                return removedInfo.LocalTimeStamp.ToString();

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.CommentColumn))
                return removedInfo.Comment;

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.ChangesetColumn))
                return removedInfo.DirRev.ChangesetToString();

            // The branch name is looked up through BranchInfoCache by the directory revision's
            // branch id on the given repository, so repSpec is needed here too.
            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.BranchColumn))
                return BranchInfoCache.GetBranch(repSpec, removedInfo.DirRev.BranchId).Name;

            return string.Empty;
        }
    }
}
