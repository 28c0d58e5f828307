/*
 * Summarises a merge-view selection into one SelectedMergeChangesGroupInfo, which UpdateMergeMenu
 * then reads to pick the context-menu operations. An empty list gets all flags false; otherwise
 * every flag starts true and each selected change can only clear flags. A flag is therefore still
 * true only if every item allows it. The nested DirectoryConflictDiff helper decides, for each
 * directory conflict, whether "diff source with destination" applies and which menu caption to
 * show.
 */
using System.Collections.Generic;

using Codice.CM.Common.Merge;


namespace PlasticGui.WorkspaceWindow.Merge
{
    public static class GetSelectedMergeChangesGroupInfo
    {
        /// <summary>
        /// The first change in the list becomes SelectedConflict, even when several are selected,
        /// so callers should read it only when SelectedItemsCount is 1.
        /// </summary>
        public static SelectedMergeChangesGroupInfo For(
            List<MergeChangeInfo> mergeChanges, bool isIncomingMerge)
        {
            if (mergeChanges.Count == 0)
            {
                // With nothing selected, every selection flag is false, so UpdateMergeMenu returns
                // no operations; the caption is still filled so the menu item has text.
                return new SelectedMergeChangesGroupInfo
                {
                    SelectedItemsCount = 0,
                    IsDirectoryConflictsSelection = false,
                    IsFileConflictsSelection = false,
                    IsChangesToApplySelection = false,
                    IsDiffSourceWithDestinationApplicable = false,
                    IsXlink = false,
                    IsChanged = false,
                    DiffSourceWithDestinationMenuItemText = MergeViewTexts
                        .GetDiffSourceWithDestinationMenuItemText(isIncomingMerge)
                };
            }

            // Starts from "all true" and narrows in the loop; SelectedItemsCount is counted in the
            // loop rather than taken from Count.
            SelectedMergeChangesGroupInfo info = new SelectedMergeChangesGroupInfo()
            {
                SelectedItemsCount = 0,
                IsDirectoryConflictsSelection = true,
                IsFileConflictsSelection = true,
                IsChangesToApplySelection = true,
                IsDiffSourceWithDestinationApplicable = true,
                IsXlink = true,
                IsChanged = true,
                DiffSourceWithDestinationMenuItemText = MergeViewTexts
                    .GetDiffSourceWithDestinationMenuItemText(isIncomingMerge),
                SelectedConflict = mergeChanges[0]
            };

            foreach (MergeChangeInfo change in mergeChanges)
            {
                info.SelectedItemsCount++;

                if (!change.IsXLink())
                    info.IsXlink = false;

                // Only a directory conflict can keep this true, since
                // IsDiffSourceWithDestinationApplicable returns false when DirectoryConflict is
                // null.
                if (!DirectoryConflictDiff.IsDiffSourceWithDestinationApplicable(change))
                    info.IsDiffSourceWithDestinationApplicable = false;

                // A directory conflict rules out the file-conflict, apply and changed groupings.
                // Its caption replaces the default, so with several directory conflicts the last
                // one's caption is kept.
                if (change.CategoryType == MergeChangesCategory.Type.DirectoryConflicts)
                {
                    info.IsFileConflictsSelection = false;
                    info.IsChangesToApplySelection = false;
                    info.IsChanged = false;
                    info.DiffSourceWithDestinationMenuItemText = DirectoryConflictDiff
                        .GetDiffSourceWithDestinationMenuItemText(change, isIncomingMerge);
                    continue;
                }


                // A file conflict rules out the directory-conflict, apply and changed groupings;
                // the caption is left as it was.
                if (change.CategoryType == MergeChangesCategory.Type.FileConflicts)
                {
                    info.IsDirectoryConflictsSelection = false;
                    info.IsChangesToApplySelection = false;
                    info.IsChanged = false;
                    continue;
                }

                // Any other category counts as a change to apply. IsChanged survives only if every
                // item is in the Changed category. For example, one file conflict plus one Changed
                // item clears all three selection flags, so no menu operations are offered.
                info.IsDirectoryConflictsSelection = false;
                info.IsFileConflictsSelection = false;

                if (change.CategoryType != MergeChangesCategory.Type.Changed)
                    info.IsChanged = false;
            }

            return info;
        }

        static class DirectoryConflictDiff
        {
            /// <summary>
            /// Applies only to evil-twin and add/move conflicts whose source and destination diffs
            /// are both non-directories; a directory on either side, or any other conflict kind,
            /// returns false.
            /// </summary>
            internal static bool IsDiffSourceWithDestinationApplicable(MergeChangeInfo mergeChange)
            {
                if (mergeChange.DirectoryConflict == null)
                    return false;

                if (mergeChange.DirectoryConflict.SrcDiff.IsDirectory
                    || mergeChange.DirectoryConflict.DstDiff.IsDirectory)
                    return false;

                if (mergeChange.DirectoryConflict is EvilTwinConflict)
                    return true;

                if (mergeChange.DirectoryConflict is AddMoveConflict)
                    return true;

                return false;
            }

            /// <summary>
            /// Picks a caption by conflict kind and direction (moved evil twin or plain, add-move
            /// or move-add, cycle move, move-delete or delete-move). Any other kind, including a
            /// missing DirectoryConflict, falls back to the general incoming or regular merge
            /// caption.
            /// </summary>
            internal static string GetDiffSourceWithDestinationMenuItemText(
                MergeChangeInfo mergeChange, bool isIncomingMerge)
            {
                if (mergeChange.DirectoryConflict is EvilTwinConflict)
                {
                    if (((EvilTwinConflict)(mergeChange.DirectoryConflict)).IsMovedEvilTwin)
                        return PlasticLocalization.GetString(
                            PlasticLocalization.Name.DiffSourceWithDestinationMoveEvilTwin);

                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.DiffSourceWithDestinationEvilTwin);
                }

                if (mergeChange.DirectoryConflict is AddMoveConflict)
                {
                    if (((AddMoveConflict)(mergeChange.DirectoryConflict)).IsAddMove)
                        return PlasticLocalization.GetString(
                            PlasticLocalization.Name.DiffSourceWithDestinationAddMove);

                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.DiffSourceWithDestinationMoveAdd);
                }

                if (mergeChange.DirectoryConflict is CycleMoveConflict)
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.DiffSourceWithDestinationCycleMove);

                if (mergeChange.DirectoryConflict is MoveDeleteConflict)
                {
                    if (((MoveDeleteConflict)(mergeChange.DirectoryConflict)).IsMoveDelete)
                        return PlasticLocalization.GetString(
                            PlasticLocalization.Name.DiffSourceWithDestinationMoveDelete);

                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.DiffSourceWithDestinationDeleteMove);
                }

                return MergeViewTexts.GetDiffSourceWithDestinationMenuItemText(isIncomingMerge);
            }
        }
    }
}
