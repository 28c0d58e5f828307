/*
 * Builds the summary figures shown for incoming changes: a pending-conflicts label, and file
 * counts and sizes per kind of operation. GetChangesToApplySummaryText turns that summary into a
 * caption through MergeViewTexts.
 */
using Codice.CM.Common;

using PlasticGui.WorkspaceWindow.Merge;

namespace PlasticGui.Gluon.WorkspaceWindow.Views.IncomingChanges
{
    public static class BuildFilesSummaryData
    {
        public static PendingConflictsLabelData GetPendingConflictsLabelData(
            int solvedFileConflictsCount, int totalFileConflictsCount)
        {
            // Example: 2 solved out of 5 total gives pending 3 and the text "3/5". The caption is
            // built from the total, not from the pending count.
            int pendingConflicts = totalFileConflictsCount - solvedFileConflictsCount;

            return new PendingConflictsLabelData(
                pendingConflicts,
                string.Format("{0}/{1}",
                    pendingConflicts,
                    totalFileConflictsCount),
                MergeViewTexts.GetFileConflictsCaption(totalFileConflictsCount, true));
        }

        public static MergeViewTexts.ChangesToApplySummary GetChangesToApplySummary(
            IncomingChangesTree incomingChangesTree)
        {
            MergeViewTexts.ChangesToApplySummary result =
                new MergeViewTexts.ChangesToApplySummary();

            // Categories are handled by type. Conflicted and Moved add nothing. Changed and Added
            // count toward their own totals and toward the download totals. Every other type is
            // counted as deletions.
            foreach (IncomingChangeCategory changeCategory in incomingChangesTree.GetNodes())
            {
                if (changeCategory.CategoryType == IncomingChangeCategory.Type.Conflicted ||
                    changeCategory.CategoryType == IncomingChangeCategory.Type.Moved)
                    continue;

                if (changeCategory.CategoryType == IncomingChangeCategory.Type.Changed ||
                    changeCategory.CategoryType == IncomingChangeCategory.Type.Added)
                {
                    foreach (IncomingChangeInfo change in changeCategory.GetChanges())
                    {
                        RevisionInfo revInfo = change.GetRevision();

                        // Changes without a revision, and directory revisions, are left out of
                        // every count, so only files contribute sizes.
                        if (revInfo == null)
                            continue;

                        if (revInfo.Type == EnumRevisionType.Directory)
                            continue;

                        if (changeCategory.CategoryType == IncomingChangeCategory.Type.Changed)
                        {
                            result.FilesToModify++;
                            result.SizeToModify += revInfo.Size;
                        }
                        if (changeCategory.CategoryType == IncomingChangeCategory.Type.Added)
                        {
                            result.FilesToAdd++;
                            result.SizeToAdd += revInfo.Size;
                        }

                        // Both Changed and Added files reach this point. Example: one changed file
                        // of 100 bytes and one added file of 50 give FilesToModify 1, FilesToAdd
                        // 1, FilesToDownload 2 and SizeToDownload 150.
                        result.FilesToDownload++;
                        result.SizeToDownload += revInfo.Size;
                    }

                    // Skips the deletion loop below, which only category types other than
                    // Conflicted, Moved, Changed and Added reach.
                    continue;
                }

                foreach (IncomingChangeInfo change in changeCategory.GetChanges())
                {
                    RevisionInfo revInfo = change.GetRevision();

                    if (revInfo == null)
                        continue;

                    if (revInfo.Type == EnumRevisionType.Directory)
                        continue;

                    result.FilesToDelete++;
                    result.SizeToDelete += revInfo.Size;
                }
            }

            return result;
        }

        public static string GetChangesToApplySummaryText(
            IncomingChangesTree incomingChangesTree)
        {
            MergeViewTexts.ChangesToApplySummary changesToApply =
                GetChangesToApplySummary(incomingChangesTree);

            return MergeViewTexts.GetChangesToApplyCaption(
                changesToApply);
        }
    }
}
