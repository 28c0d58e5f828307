/*
 * Turns merge results, conflict counts and revision data into the localized strings that the merge
 * and incoming-changes views show as status messages, category headers, remarks, button labels and
 * menu item labels. Most public methods branch on the same flags in a fixed order (file conflicts
 * first, then incoming merge or merge-to) and pick between a singular and a plural resource key
 * through Pluralize. The category captions all go through GetCategoryCaption, which builds a
 * format string from CATEGORY_HEADER_FORMAT and fills in the counts. The Is...Message predicates
 * compare a shown message against freshly localized strings, so they match only text produced
 * under the current localization.
 */
using Codice.CM.Common;
using Codice.CM.Common.Merge;
using PlasticGui;

namespace PlasticGui.WorkspaceWindow.Merge
{
    public static class MergeViewTexts
    {
        /// <summary>
        /// Per-kind file counts and byte sizes for a pending merge; GetChangesToApplyCaption reads
        /// only the download and delete pairs.
        /// </summary>
        public struct ChangesToApplySummary
        {
            /// <summary>
            /// File counts are ints and sizes are longs, so byte totals can grow past the int range
            /// while the counts cannot.
            /// </summary>
            public int FilesToDownload;
            public int FilesToModify;
            public int FilesToAdd;
            public int FilesToDelete;
            public long SizeToDownload;
            public long SizeToModify;
            public long SizeToAdd;
            public long SizeToDelete;
        }

        /// <summary>
        /// Picks the status line shown when a merge has nothing to list. A null result reads as no
        /// merges detected, and the incoming view has its own two-way choice before the general
        /// status switch is reached.
        /// </summary>
        public static string GetTextForStatus(
            MergeResult mergeResult, bool isIncomingMerge)
        {
            if (mergeResult == null)
                return PlasticLocalization.GetString(
                    PlasticLocalization.Name.MergeNoMergesDetected);

            // For the incoming view only NONE means nothing new; every other status, including the
            // ones handled below, yields the new-merges-on-workspace text.
            if (isIncomingMerge)
                return PlasticLocalization.GetString(
                    mergeResult.ResultStatus == MergeResultStatus.NONE ?
                        PlasticLocalization.Name.MergeNoMergesDetectedForIncomingView :
                        PlasticLocalization.Name.MergeNewMergesOnWorkspaceDetectedForIncomingView);

            // These statuses each map to a fixed message; NONE and any status not listed fall
            // through to the link check below.
            switch (mergeResult.ResultStatus)
            {
                case MergeResultStatus.NO_CHANGES_INVOLVED:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.MergeNoMergesDetected);

                case MergeResultStatus.CHANGES_ALREADY_SUBTRACTED:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.MergeAlreadySubtracted);

                case MergeResultStatus.CHANGES_ALREADY_CONNECTED:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.MergeAlreadyConnected);

                case MergeResultStatus.NO_SRC_CHANGES_CONNECTED:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.MergeNotConnected);

                case MergeResultStatus.INVALID_INTERVAL:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.MergeInvalidInterval);
            }

            // Example: status NONE with no conflicts in ResultConflicts gives the create-link
            // variant; NONE with conflicts gives the plain no-merges text.
            return PlasticLocalization.GetString(
                IsEmptyMergeLinkNeeded(mergeResult) ?
                    PlasticLocalization.Name.MergeNoMergesDetectedCreateLink :
                    PlasticLocalization.Name.MergeNoMergesDetected);
        }

        /// <summary>
        /// Tests whether a message is one of the localized empty-merge texts, comparing against the
        /// current localization each time. Text shown before a language change would no longer
        /// match.
        /// </summary>
        public static bool IsEmptyMergeMessage(string message)
        {
            return
                message == PlasticLocalization.GetString(
                    PlasticLocalization.Name.MergeNoMergesDetected) ||
                message == PlasticLocalization.GetString(
                    PlasticLocalization.Name.MergeNoMergesDetectedCreateLink) ||
                message == PlasticLocalization.GetString(
                    PlasticLocalization.Name.MergeAlreadySubtracted) ||
                message == PlasticLocalization.GetString(
                    PlasticLocalization.Name.MergeAlreadyConnected) ||
                message == PlasticLocalization.GetString(
                    PlasticLocalization.Name.MergeAlreadyProcessed) ||
                message == PlasticLocalization.GetString(
                    PlasticLocalization.Name.MergeInvalidInterval);
        }

        /// <summary>
        /// Same kind of check as IsEmptyMergeMessage, but for the two empty-state texts of the
        /// incoming-changes view.
        /// </summary>
        public static bool IsEmptyIncomingChangesMessage(string message)
        {
            return message == PlasticLocalization.GetString(
                PlasticLocalization.Name.MergeNothingToDownloadForIncomingView) ||
                message == PlasticLocalization.GetString(
                    PlasticLocalization.Name.MergeNoMergesDetectedCreateLinkForIncomingView);
        }

        /// <summary>
        /// Unlike the == comparisons above, this calls Equals on message, so message must not be
        /// null.
        /// </summary>
        public static bool IsMergeAlreadyProcessedMessage(string message)
        {
            return message.Equals(PlasticLocalization.GetString(
                PlasticLocalization.Name.MergeAlreadyProcessed));
        }

        /// <summary>
        /// MergeTo takes priority over isIncomingMerge; when isMergeTo is true the incoming flag is
        /// ignored.
        /// </summary>
        public static string GetProcessMergesButtonText(
            bool hasFileConflicts, bool isIncomingMerge, bool isMergeTo)
        {
            if (isMergeTo)
                return GetProcessMergeToButtonText(hasFileConflicts);

            return GetProcessMergeButtonText(hasFileConflicts, isIncomingMerge);
        }

        /// <summary>
        /// Conflicts win over everything: with file conflicts the button always offers to resolve
        /// them, whatever isIncomingMerge is.
        /// </summary>
        public static string GetProcessMergeButtonText(bool hasFileConflicts, bool isIncomingMerge)
        {
            if (hasFileConflicts)
                return PlasticLocalization.GetString(
                    PlasticLocalization.Name.ResolveConflictsButton);

            if (isIncomingMerge)
                return PlasticLocalization.GetString(
                    PlasticLocalization.Name.UpdateWorkspace);

            return PlasticLocalization.GetString(
                PlasticLocalization.Name.ApplyChangesButton);
        }

        /// <summary>
        /// The count only chooses between the singular and plural key; it is not passed as a format
        /// argument.
        /// </summary>
        public static string GetDirectoryConflictsUnsolvedCaption(int conflictsCount)
        {
            return PlasticLocalization.GetString(
                Pluralize(
                    PlasticLocalization.Name.DirectoryConflictsUnsolvedCaptionSingular,
                    PlasticLocalization.Name.DirectoryConflictsUnsolvedCaptionPlural,
                    conflictsCount));
        }

        /// <summary>
        /// Incoming view and regular merge use different key pairs; in both, a count of 1 selects
        /// singular and any other value, including 0, selects plural.
        /// </summary>
        public static string GetFileConflictsCaption(int conflictsCount, bool isIncomingMerge)
        {
            if (isIncomingMerge)
                return PlasticLocalization.GetString(
                    Pluralize(
                        PlasticLocalization.Name.FileConflictsCaptionForIncomingViewSingular,
                        PlasticLocalization.Name.FileConflictsCaptionForIncomingViewPlural,
                        conflictsCount));

            return PlasticLocalization.GetString(
                Pluralize(
                    PlasticLocalization.Name.FileConflictsCaptionSingular,
                    PlasticLocalization.Name.FileConflictsCaptionPlural,
                    conflictsCount));
        }

        /// <summary>
        /// Directories yield an empty size cell, as does a null revision; files are formatted by
        /// SizeConverter from their byte size.
        /// </summary>
        public static string GetSizeText(RevisionInfo revisionInfo)
        {
            if (revisionInfo == null) return string.Empty;
            if (revisionInfo.Type == EnumRevisionType.enDirectory)
                return string.Empty;

            return Codice.Client.Common.SizeConverter.ConvertToSizeString(revisionInfo.Size);
        }

        /// <summary>
        /// Resolves the revision's owner id to a user name through UserInfo against the default
        /// server; a null revision gives an empty string.
        /// </summary>
        public static string GetOwnerText(RevisionInfo revisionInfo)
        {
            if (revisionInfo == null) return string.Empty;

            return Codice.Client.Common.UserInfo.Get().GetNameFromSeidOnDefaultServer(
                revisionInfo.Owner);
        }

        /// <summary>
        /// Builds the download and delete summary line. Example: 3 files to download and 1 to
        /// delete gives the plural download text with 3 and its size, plus the singular delete text
        /// with its size, joined as "download - delete".
        /// </summary>
        public static string GetChangesToApplyCaption(ChangesToApplySummary summary)
        {
            // With nothing to download and nothing to delete there is no caption, even if add or
            // modify counts are non-zero.
            if (summary.FilesToDownload == 0 && summary.FilesToDelete == 0)
                return string.Empty;

            // The singular text takes only the formatted size, while the plural one takes the file
            // count and then the size.
            string sizeToDownload =
                summary.FilesToDownload > 0 ?
                (summary.FilesToDownload == 1 ?
                    PlasticLocalization.GetString(
                        PlasticLocalization.Name.MergeFilesToDownloadCaptionSingular,
                        Codice.Client.Common.SizeConverter.ConvertToSizeString(
                            summary.SizeToDownload)) :
                    PlasticLocalization.GetString(
                        PlasticLocalization.Name.MergeFilesToDownloadCaptionPlural,
                        summary.FilesToDownload,
                        Codice.Client.Common.SizeConverter.ConvertToSizeString(
                            summary.SizeToDownload))) :
                string.Empty;

            string sizeToDelete =
                summary.FilesToDelete > 0 ?
                (summary.FilesToDelete == 1 ?
                    PlasticLocalization.GetString(
                        PlasticLocalization.Name.MergeFilesToDeleteCaptionSingular,
                        Codice.Client.Common.SizeConverter.ConvertToSizeString(
                            summary.SizeToDelete)) :
                    PlasticLocalization.GetString(
                        PlasticLocalization.Name.MergeFilesToDeleteCaptionPlural,
                        summary.FilesToDelete,
                        Codice.Client.Common.SizeConverter.ConvertToSizeString(
                            summary.SizeToDelete))) :
                string.Empty;

            // When only one side has text it is returned alone, so no dangling " - " separator
            // appears.
            if (string.IsNullOrEmpty(sizeToDownload))
                return sizeToDelete;

            if (string.IsNullOrEmpty(sizeToDelete))
                return sizeToDownload;

            // Both sides present: CATEGORY_HEADER_FORMAT joins them with " - ".
            return string.Format(
                CATEGORY_HEADER_FORMAT,
                sizeToDownload,
                sizeToDelete);
        }

        /// <summary>
        /// Passing -1 as checkedChangesCount gives an item count instead of a selection count; see
        /// GetCategoryCaption.
        /// </summary>
        public static string GetDirectoryStructureConflictsCaption(
            int totalChangesCount, int checkedChangesCount)
        {
            return GetCategoryCaption(
                PlasticLocalization.GetString(PlasticLocalization.Name.ChangesWithDirectoryConflictsCategory),
                totalChangesCount, checkedChangesCount);
        }

        /// <summary>
        /// Only the category label differs between incoming view and regular merge; the count
        /// handling is shared.
        /// </summary>
        public static string GetFileChangesInConflictCaption(
            int totalChangesCount, int checkedChangesCount, bool isIncomingMerge)
        {
            if (isIncomingMerge)
                return GetCategoryCaption(
                    PlasticLocalization.GetString(
                        PlasticLocalization.Name.MergeFileChangesInConflictForIncomingViewCategory),
                    totalChangesCount, checkedChangesCount);

            return GetCategoryCaption(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.MergeFileChangesInConflictCategory),
                totalChangesCount, checkedChangesCount);
        }

        public static string GetFileChangesInConflictRemark(bool isIncomingMerge)
        {
            if (isIncomingMerge)
                return PlasticLocalization.GetString(
                    PlasticLocalization.Name.MergeFileChangesInConflictRemarkForIncomingView);
            return PlasticLocalization.GetString(
                PlasticLocalization.Name.MergeFileChangesInConflictRemark);
        }

        public static string GetChangesMadeInSourceOfMergeCaption(
            int totalChangesCount, int checkedChangesCount, bool isIncomingMerge)
        {
            if (isIncomingMerge)
                return GetCategoryCaption(
                    PlasticLocalization.GetString(
                        PlasticLocalization.Name.MergeChangesMadeInSourceOfMergeForIncomingViewCategory),
                    totalChangesCount, checkedChangesCount);

            return GetCategoryCaption(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.MergeChangesMadeInSourceOfMergeCategory),
                totalChangesCount, checkedChangesCount);
        }

        public static string GetChangesMadeInSourceOfMergeRemark(bool isIncomingMerge)
        {
            if (isIncomingMerge)
                return PlasticLocalization.GetString(
                    PlasticLocalization.Name.MergeChangedOnSrcForIncomingView);
            return PlasticLocalization.GetString(
                PlasticLocalization.Name.MergeChangedOnSrc);
        }

        /// <summary>
        /// Moves have a single category label for both views; only the remark varies by view.
        /// </summary>
        public static string GetMovesToApplyCaption(
            int totalChangesCount, int checkedChangesCount)
        {
            return GetCategoryCaption(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.MergeMovesToApplyCategory),
                totalChangesCount, checkedChangesCount);
        }

        /// <summary>
        /// The path is formatted only into the regular merge remark; the incoming-view remark
        /// ignores it.
        /// </summary>
        public static string GetMovesToApplyRemark(string path, bool isIncomingMerge)
        {
            if (isIncomingMerge)
                return PlasticLocalization.GetString(
                    PlasticLocalization.Name.MergeMovesToApplyRemarkForIncomingView);
            return PlasticLocalization.GetString(
                PlasticLocalization.Name.MergeMovesToApplyRemark, path);
        }

        public static string GetDeletesToApplyCaption(int totalChangesCount, int checkedChangesCount)
        {
            return GetCategoryCaption(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.MergeDeletesToApplyCategory),
                totalChangesCount, checkedChangesCount);
        }

        public static string GetDeletesToApplyRemark(bool isIncomingMerge)
        {
            if (isIncomingMerge)
                return PlasticLocalization.GetString(
                    PlasticLocalization.Name.MergeDeletesToApplyRemarkForIncomingView);
            return PlasticLocalization.GetString(
                PlasticLocalization.Name.MergeDeletesToApplyRemark);
        }

        public static string GetNewItemsToDownloadCaption(
            int totalChangesCount, int checkedChangesCount)
        {
            return GetCategoryCaption(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.MergeNewItemsToDownloadCategory),
                totalChangesCount, checkedChangesCount);
        }

        public static string GetNewItemsToDownloadRemark(bool isIncomingMerge)
        {
            if (isIncomingMerge)
                return PlasticLocalization.GetString(
                    PlasticLocalization.Name.MergeNewItemsToDownloadRemarkForIncomingView);
            return PlasticLocalization.GetString(
                PlasticLocalization.Name.MergeNewItemsToDownloadRemark);
        }

        public static string GetFilesystemPermissionsChangesToApply(
            int totalChangesCount, int checkedChangesCount)
        {
            return GetCategoryCaption(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.MergeFileSystemPermissionsChangesToApplyCategory),
                totalChangesCount, checkedChangesCount);
        }

        public static string GetFilesystemPermissionsChangesToApplyRemark(bool isIncomingMerge)
        {
            if (isIncomingMerge)
                return PlasticLocalization.GetString(
                    PlasticLocalization.Name.MergeFileSystemPermissionsChangesToApplyRemarkForIncomingView);
            return PlasticLocalization.GetString(
                PlasticLocalization.Name.MergeFileSystemPermissionsChangesToApplyRemark);
        }

        public static string GetDiscardedConflictsCaption(
            int totalChangesCount, int checkedChangesCount)
        {
            return GetCategoryCaption(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.MergeDiscardedConflictsCategory),
                totalChangesCount, checkedChangesCount);
        }

        /// <summary>
        /// Here the count chooses the key and is also passed as a format argument, unlike the
        /// caption methods that only pluralize.
        /// </summary>
        public static string GetDiscardedConflictsTitle(int conflictsCount)
        {
            return PlasticLocalization.GetString(
                Pluralize(
                    PlasticLocalization.Name.MergeWarningsTitleSingular,
                    PlasticLocalization.Name.MergeWarningsTitlePlural,
                    conflictsCount),
                conflictsCount);
        }

        /// <summary>
        /// Formats a merge warning as "Severity: Message", using the default string form of the
        /// severity value.
        /// </summary>
        public static string GetDiscardedConflictRemark(
            Codice.Client.BaseCommands.Merge.MergeWarningMessage mergeWarningMessage)
        {
            return string.Format("{0}: {1}",
                mergeWarningMessage.Severity, mergeWarningMessage.Message);
        }

        public static string GetFileMergeTitle(int count)
        {
            return PlasticLocalization.GetString(
                Pluralize(
                    PlasticLocalization.Name.FileMergeTitleSingular,
                    PlasticLocalization.Name.FileMergeTitlePlural,
                    count),
                count);
        }

        /// <summary>
        /// Lets callers supply their own singular and plural keys while sharing the count-based
        /// choice and formatting.
        /// </summary>
        public static string GetDiscardedWarningText(
            PlasticLocalization.Name discardedHeaderKey,
            PlasticLocalization.Name discardedHeaderKeyPlural,
            int count)
        {
            return PlasticLocalization.GetString(
                Pluralize(
                    discardedHeaderKey,
                    discardedHeaderKeyPlural,
                    count),
                count);
        }

        /// <summary>
        /// Same priority as the process button: file conflicts, then incoming merge, then the
        /// apply-changes wording, so the warning names the action the button offers.
        /// </summary>
        public static string GetPendingDirectoryConflictsWarning(
            bool hasFileConflicts, int pendingCount, bool isIncomingMerge)
        {
            if (hasFileConflicts)
                return PlasticLocalization.GetString(
                    Pluralize(
                        PlasticLocalization.Name.PendingDirectoryConflictsResolvingConflictsSingular,
                        PlasticLocalization.Name.PendingDirectoryConflictsResolvingConflictsPlural,
                        pendingCount),
                    pendingCount);

            if (isIncomingMerge)
                return PlasticLocalization.GetString(
                    Pluralize(
                        PlasticLocalization.Name.PendingDirectoryConflictsUpdatingWorkspaceSingular,
                        PlasticLocalization.Name.PendingDirectoryConflictsUpdatingWorkspacePlural,
                        pendingCount),
                    pendingCount);

            return PlasticLocalization.GetString(
                Pluralize(
                    PlasticLocalization.Name.PendingDirectoryConflictsApplyingChangesSingular,
                    PlasticLocalization.Name.PendingDirectoryConflictsApplyingChangesPlural,
                    pendingCount),
                pendingCount);
        }

        /// <summary>
        /// Asks whether to recalculate the merge after directory conflicts were solved, pluralized
        /// on the solved count.
        /// </summary>
        public static string GetSolvedDirectoryConflictQuestion(int solvedCount)
        {
            return PlasticLocalization.GetString(
                Pluralize(
                    PlasticLocalization.Name.ConfirmRecalculateMergeSingular,
                    PlasticLocalization.Name.ConfirmRecalculateMergePlural,
                    solvedCount),
                solvedCount);
        }

        /// <summary>
        /// Incoming merge is checked before MergeTo here, the reverse of
        /// GetProcessMergesButtonText, so with both flags set the incoming text wins.
        /// </summary>
        public static string GetMergeKeepingSourceChangesMenuItemText(
            bool isIncomingMerge, bool isMergeTo)
        {
            if (isIncomingMerge)
                return PlasticLocalization.GetString(
                    PlasticLocalization.Name.IncomingChangesMenuItemMergeKeepingSourceChanges);

            if (isMergeTo)
                return PlasticLocalization.GetString(
                    PlasticLocalization.Name.MergeToMenuItemMergeKeepingSourceChanges);

            return PlasticLocalization.GetString(
                PlasticLocalization.Name.MergeKeepingSourceChanges);
        }

        /// <summary>
        /// Mirrors the keep-source item; for MergeTo the wording refers to destination changes
        /// rather than workspace changes.
        /// </summary>
        public static string GetMergeKeepingWorkspaceChangesMenuItemText(
            bool isIncomingMerge, bool isMergeTo)
        {
            if (isIncomingMerge)
                return PlasticLocalization.GetString(
                    PlasticLocalization.Name.IncomingChangesMenuItemMergeKeepingWorkspaceChanges);

            if (isMergeTo)
                return PlasticLocalization.GetString(
                    PlasticLocalization.Name.MergeToMenuItemMergeKeepingDestinationChanges);

            return PlasticLocalization.GetString(
                PlasticLocalization.Name.MergeKeepingWorkspaceChanges);
        }

        /// <summary>
        /// Only the incoming view has its own wording; MergeTo uses the regular diff text.
        /// </summary>
        public static string GetDiffSourceWithDestinationMenuItemText(
            bool isIncomingMerge)
        {
            if (isIncomingMerge)
                return PlasticLocalization.GetString(
                    PlasticLocalization.Name.IncomingChangesMenuItemDiffYoursWithIncoming);

            return PlasticLocalization.GetString(
                PlasticLocalization.Name.DiffSourceWithDestination);
        }

        public static string GetDiffSourceWithAncestorMenuItemText(
            bool isIncomingMerge)
        {
            if (isIncomingMerge)
                return PlasticLocalization.GetString(
                    PlasticLocalization.Name.IncomingChangesMenuItemDiffIncomingChanges);

            return PlasticLocalization.GetString(
                PlasticLocalization.Name.DiffSourceWithAncestor);
        }

        /// <summary>
        /// Count of items in a category; 0 and any count other than 1 use the plural key.
        /// </summary>
        static string GetItemsCountCaption(int count)
        {
            return PlasticLocalization.GetString(
                Pluralize(
                    PlasticLocalization.Name.ItemsCountSingular,
                    PlasticLocalization.Name.ItemsCountPlural,
                    count),
                count);
        }

        /// <summary>
        /// Header for one change category. Example: checked -1, total 4 gives "Category &lt;4 items
        /// text&gt;"; checked 2, total 5 formats the plural selected text with 2 and 5; total 1
        /// formats the singular text with the checked count only.
        /// </summary>
        static string GetCategoryCaption(
            string categoryText,
            int totalChangesCount, int checkedChangesCount)
        {
            // -1 marks a category without check boxes, so only the total is shown.
            if (checkedChangesCount == -1)
                return string.Format("{0} {1}",
                    categoryText, GetItemsCountCaption(totalChangesCount));

            // categoryText becomes part of the format string built below, so it must not contain
            // brace characters or string.Format will throw.
            return totalChangesCount == 1 ?
                string.Format(GetItemsSelectedSingular(categoryText), checkedChangesCount) :
                string.Format(GetItemsSelectedPlural(categoryText), checkedChangesCount, totalChangesCount);
        }

        /// <summary>
        /// Combines the category label and the localized selected-items text into one format
        /// string; the count placeholders inside the localized text are filled later by
        /// GetCategoryCaption.
        /// </summary>
        static string GetItemsSelectedSingular(string categoryText)
        {
            string itemsSelectedSingular = PlasticLocalization.GetString(
                PlasticLocalization.Name.ItemsSelectedSingular);

            return string.Format(
                CATEGORY_HEADER_FORMAT, categoryText, itemsSelectedSingular);
        }

        static string GetItemsSelectedPlural(string categoryText)
        {
            string itemsSelectedPlural = PlasticLocalization.GetString(
                PlasticLocalization.Name.ItemsSelectedPlural);

            return string.Format(
                CATEGORY_HEADER_FORMAT, categoryText, itemsSelectedPlural);
        }

        /// <summary>
        /// A link is offered only for status NONE with no conflicts.
        /// </summary>
        static bool IsEmptyMergeLinkNeeded(MergeResult mergeResult)
        {
            if (mergeResult == null) return false;

            return mergeResult.ResultStatus == MergeResultStatus.NONE &&
                !mergeResult.ResultConflicts.HasConflicts();
        }

        /// <summary>
        /// Only exactly 1 selects the singular key; 0, negatives and larger counts all get the
        /// plural one.
        /// </summary>
        static PlasticLocalization.Name Pluralize(
            PlasticLocalization.Name singularKey, PlasticLocalization.Name pluralKey, int count)
        {
            if (count == 1)
                return singularKey;

            return pluralKey;
        }

        /// <summary>
        /// For merge-to, the button checks in the merge unless file conflicts must be resolved
        /// first.
        /// </summary>
        static string GetProcessMergeToButtonText(bool hasFileConflicts)
        {
            if (hasFileConflicts)
                return PlasticLocalization.GetString(
                    PlasticLocalization.Name.ResolveConflictsButton);

            return PlasticLocalization.GetString(
                PlasticLocalization.Name.CheckinMergeTo);
        }

        /// <summary>
        /// Shared "{0} - {1}" joiner for category headers and for the download/delete caption.
        /// </summary>
        const string CATEGORY_HEADER_FORMAT = "{0} - {1}";
    }
}
