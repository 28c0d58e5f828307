/*
 * Contract for a view that shows review diffs: it shows and hides a waiting animation, and For
 * shows the diffs, optionally selecting an entry, then calls afterUpdateDiffs.
 */
using System;

using PlasticGui.Diff;

namespace PlasticGui.WorkspaceWindow.CodeReview.ReviewChanges.Type
{
    public interface IShowDiffs
    {
        void ShowWaitingAnimation();
        void HideWaitingAnimation();
        void For(
            ShowDiffsData showDiffsData,
            DiffViewEntryDescriptor selectedItem,
            bool selectItem,
            Action afterUpdateDiffs);
    }
}
