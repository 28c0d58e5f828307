/*
 * What a merge view offers to the code running a merge: it gives the object being merged, takes a
 * title and the merge data, refreshes solved conflicts, shows messages, asks for comments with a
 * cancel flag, and switches the cancel button and directory-conflict controls.
 */
using Codice.CM.Common;

namespace PlasticGui
{
    public interface IMergeView
    {
        ObjectInfo GetObjectInfo();

        void UpdateTitle(string title);
        void UpdateData(
            WorkspaceWindow.Merge.MergeChangesTree mergeChangesTree,
            WorkspaceWindow.BranchExplorer.ExplainMergeData explainMergeData,
            Codice.Client.BaseCommands.Merge.MergeSolvedFileConflicts solvedFileConflicts,
            bool isIncomingMerge,
            bool isMergeTo,
            bool mergeHasFinished);
        void UpdateSolvedDirectoryConflicts();
        void UpdateSolvedFileConflicts(
            Codice.Client.BaseCommands.Merge.MergeSolvedFileConflicts solvedFileConflicts);
        void ShowMessage(string title, string message, bool isErrorMessage);
        string GetComments(out bool userCancelled);
        void DisableProcessMergesButton();
        void ShowCancelButton();
        void HideCancelButton();
        void EnableResolveDirectoryConflictsControls();
        void DisableResolveDirectoryConflictsControls();
    }
}
