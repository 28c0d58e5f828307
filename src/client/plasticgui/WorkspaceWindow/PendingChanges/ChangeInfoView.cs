/*
 * Turns a pending change into what the pending changes view displays: a status text, a path
 * description, highlight regions for moved paths, icon flags, and a test for whether two changes
 * share a category. Status and icon come from the change's ChangeTypes flags. ContainsAny needs
 * one of the given flags, while AreAllSet needs all of them. Paths are shown relative to the
 * workspace path passed in.
 */
using System.Collections.Generic;
using System.Text;

using Codice.Client.BaseCommands;
using Codice.Client.Common;
using Codice.CM.Client.Differences.Graphic;
using Codice.CM.Common;
using Codice.ThemeImages;

namespace PlasticGui.WorkspaceWindow.PendingChanges
{
    public static class ChangeInfoView
    {
        /// <summary>
        /// Appends the unresolved xlink tag with a bare slash, or uses the tag alone when the flags
        /// give no status. For example, "Changed" on an unresolved xlink becomes "Changed/"
        /// followed by the tag.
        /// </summary>
        public static string GetStatusString(ChangeInfo changeInfo)
        {
            string status = GetStatusStrFromChangedType(changeInfo);

            if (ChangeInfoType.IsUnresolvedXLink(changeInfo))
            {
                string unresolvedTag = PlasticLocalization.GetString(
                    PlasticLocalization.Name.UnresolvedXlink);

                status = string.IsNullOrEmpty(status) ?
                    unresolvedTag : status + "/" + unresolvedTag;
            }

            return status;
        }

        /// <summary>
        /// An xlink shows its path with the readable xlink spec in parentheses, even when moved. A
        /// deleted or unmoved change shows the plain path. Only a moved, non-deleted change gets
        /// the localized from-to text, with the old path first.
        /// </summary>
        public static string GetPathDescription(
            string wkPath,
            ChangeInfo change)
        {
            string path = WorkspacePath.GetWorkspaceRelativePath(
                wkPath, change.Path);

            if (ChangeInfoType.IsXLink(change))
                return string.Format("{0} ({1})",
                    path,
                    change.ClientXLink.GetReadableSpec());

            if (ChangeInfoType.IsDeleted(change) ||
                !ChangeInfoType.IsMoved(change))
                return path;

            string fromPath = WorkspacePath.GetWorkspaceRelativePath(
                wkPath, change.OldPath);

            return PlasticLocalization.GetString(
                PlasticLocalization.Name.FromTo, fromPath, path);
        }

        public static List<ColorInsideLineTextRegion> GetColorsForMoved(
            string wkPath, ChangeInfo change)
        {
            // Returns null in exactly the cases where GetPathDescription does not produce the
            // from-to text, so regions exist only for from-to descriptions.
            if (ChangeInfoType.IsXLink(change) ||
                ChangeInfoType.IsDeleted(change) ||
                !ChangeInfoType.IsMoved(change))
                return null;

            string movedFrom = WorkspacePath.GetWorkspaceRelativePath(
                wkPath, change.OldPath);

            string movedTo = WorkspacePath.GetWorkspaceRelativePath(
                wkPath, change.Path);

            // Formatting the from-to text with two empty paths leaves only its fixed wording,
            // which is passed with both paths to the diff calculator.
            string fromToStr = PlasticLocalization.GetString(
                PlasticLocalization.Name.FromTo, string.Empty, string.Empty);

            return DiffsForMovedCalculator.CalculateContiguousDiffsForMoved(
                movedFrom, movedTo, fromToStr);
        }

        /// <summary>
        /// Accumulates flags with bitwise OR starting from Private, so overlays combine. For
        /// example, a checked-out, changed and moved file gets CheckedOut, Changed and Controlled
        /// together.
        /// </summary>
        public static ItemIconImageType GetIconImageType(ChangeInfo changeInfo)
        {
            ItemIconImageType result = ItemIconImageType.Private;

            // Added items share the checked-out overlay, as do replaced and copied items below.
            if (ChangeTypesOperator.ContainsAny(changeInfo.ChangeTypes,
                ChangeTypes.CheckedOut | ChangeTypes.Added))
                result |= ItemIconImageType.CheckedOut;

            if (ChangeTypesOperator.AreAllSet(changeInfo.ChangeTypes,
                ChangeTypes.Changed))
                result |= ItemIconImageType.Changed;

            if (ChangeTypesOperator.AreAllSet(
                changeInfo.ChangeTypes,
                ChangeTypes.Replaced))
                result |= ItemIconImageType.CheckedOut;

            if (ChangeTypesOperator.AreAllSet(
                changeInfo.ChangeTypes, ChangeTypes.Copy))
                result |= ItemIconImageType.CheckedOut;

            if (ChangeTypesOperator.AreAllSet(
                changeInfo.ChangeTypes, ChangeTypes.Ignored))
                result |= ItemIconImageType.Ignored;

            if (ChangeTypesOperator.AreAllSet(
                changeInfo.ChangeTypes, ChangeTypes.Local))
                result |= ItemIconImageType.Private;

            if (ChangeTypesOperator.ContainsAny(
                changeInfo.ChangeTypes, ChangeTypes.MovedChanged | ChangeTypes.Moved))
                result |= ItemIconImageType.Controlled;

            if (ChangeTypesOperator.ContainsAny(
                changeInfo.ChangeTypes,
                ChangeTypes.Removed | ChangeTypes.RemovedKept))
                result |= ItemIconImageType.Deleted;

            // An xlink gets exactly one of the two xlink flags, and unresolved takes precedence.
            if (ChangeInfoType.IsXLink(changeInfo))
            {
                if (ChangeInfoType.IsUnresolvedXLink(changeInfo))
                    result |= ItemIconImageType.Xlink_Unresolved;
                else
                    result |= ItemIconImageType.Xlink;
            }

            if (ChangeInfoType.IsHiddenChanged(changeInfo))
                result |= ItemIconImageType.HiddenChanged;

            return result;
        }

        /// <summary>
        /// Identical references match at once. Otherwise two changes match when they share any of
        /// the four categories, so a change that is both moved and modified matches one that is
        /// only modified.
        /// </summary>
        public static bool AreChangesInSameCategory(ChangeInfo x, ChangeInfo y)
        {
            if (x == y)
                return true;

            if (ChangeTypesClassifier.IsInAddedCategory(x.ChangeTypes) &&
                ChangeTypesClassifier.IsInAddedCategory(y.ChangeTypes))
                return true;

            if (ChangeTypesClassifier.IsInMovedCategory(x.ChangeTypes) &&
                ChangeTypesClassifier.IsInMovedCategory(y.ChangeTypes))
                return true;

            if (ChangeTypesClassifier.IsInModifiedCategory(x.ChangeTypes) &&
                ChangeTypesClassifier.IsInModifiedCategory(y.ChangeTypes))
                return true;

            return ChangeTypesClassifier.IsInDeletedCategory(x.ChangeTypes) &&
                ChangeTypesClassifier.IsInDeletedCategory(y.ChangeTypes);
        }

        /// <summary>
        /// Collects one text per flag group in a fixed order (removed, replaced or copied, checked
        /// out or changed, moved, added, ignored, private) and joins them with " / ". No matching
        /// flags give an empty string.
        /// </summary>
        static string GetStatusStrFromChangedType(ChangeInfo change)
        {
            List<string> statusParts = new List<string>();

            // When both removal flags are set, the removed-locally text is used.
            if (ChangeTypesOperator.ContainsAny(change.ChangeTypes,
                    ChangeTypes.Removed | ChangeTypes.RemovedKept))
                statusParts.Add(
                    ChangeTypesOperator.AreAllSet(
                        change.ChangeTypes, ChangeTypes.RemovedKept) ?
                            PlasticLocalization.GetString(PlasticLocalization.Name.RemovedLocallyStatus) :
                            PlasticLocalization.GetString(PlasticLocalization.Name.RemovedStatus));

            // When both flags are set, replaced is used rather than copied.
            if (ChangeTypesOperator.ContainsAny(
                    change.ChangeTypes,
                    ChangeTypes.Replaced | ChangeTypes.Copy))
                statusParts.Add(
                    ChangeTypesOperator.AreAllSet(
                        change.ChangeTypes, ChangeTypes.Replaced) ?
                            PlasticLocalization.GetString(PlasticLocalization.Name.ReplacedStatus) :
                            PlasticLocalization.GetString(PlasticLocalization.Name.CopiedStatus));

            if (ChangeTypesOperator.AreAllSet(
                    change.ChangeTypes, ChangeTypes.CheckedOut))
            {
                // Checked-out directories and xlinks get the plain checked-out text whatever
                // Changed says. Checked-out files split into checked-out-changed and
                // checked-out-unchanged.
                if (change.IsDirectory || change.IsXlink)
                {
                    statusParts.Add(PlasticLocalization.GetString(PlasticLocalization.Name.CheckedOutStatus));
                }
                else if (ChangeTypesOperator.AreAllSet(
                    change.ChangeTypes, ChangeTypes.Changed))
                {
                    statusParts.Add(PlasticLocalization.GetString(PlasticLocalization.Name.StatusCheckedOutChanged));
                }
                else
                {
                    statusParts.Add(PlasticLocalization.GetString(PlasticLocalization.Name.StatusCheckedOutUnchanged));
                }
            }
            else if (ChangeTypesOperator.AreAllSet(
                change.ChangeTypes, ChangeTypes.Changed))
            {
                string changedStr = PlasticLocalization.GetString(PlasticLocalization.Name.ChangedStatus);

                // The hidden-changed suffix appears only for changes that are not checked out,
                // formatted as the changed text, " / ", then the hidden-changed text.
                if (!ChangeTypesOperator.AreAllSet(change.ChangeTypes, ChangeTypes.HiddenChanged))
                {
                    statusParts.Add(changedStr);
                }
                else
                {
                    statusParts.Add(string.Format("{0} / {1}",
                        changedStr, PlasticLocalization.GetString(PlasticLocalization.Name.HiddenChangedStatus)));
                }
            }

            // Moved-locally wins over moved. For example, a file flagged CheckedOut, Changed and
            // Moved gives the checked-out-changed text, then " / ", then the moved text.
            if (ChangeTypesOperator.ContainsAny(
                    change.ChangeTypes, ChangeTypes.MovedChanged | ChangeTypes.Moved))
                statusParts.Add(
                    ChangeTypesOperator.AreAllSet(
                        change.ChangeTypes, ChangeTypes.MovedChanged) ?
                            PlasticLocalization.GetString(PlasticLocalization.Name.MovedLocallyStatus) :
                            PlasticLocalization.GetString(PlasticLocalization.Name.MovedStatus));

            if (ChangeTypesOperator.AreAllSet(change.ChangeTypes, ChangeTypes.Added))
                statusParts.Add(PlasticLocalization.GetString(PlasticLocalization.Name.AddedStatus));

            if (ChangeTypesOperator.AreAllSet(change.ChangeTypes, ChangeTypes.Ignored))
                statusParts.Add(PlasticLocalization.GetString(PlasticLocalization.Name.IgnoredStatus));

            if (ChangeTypesOperator.AreAllSet(change.ChangeTypes, ChangeTypes.Local))
                statusParts.Add(PlasticLocalization.GetString(PlasticLocalization.Name.PrivateStatus));

            return string.Join(" / ", statusParts.ToArray());
        }
    }
}
