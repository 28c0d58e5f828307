/*
 * Carries what GetSelectedMergeChangesGroupInfo.For computed about the current selection to
 * UpdateMergeMenu; each boolean is true only when every selected item allows it.
 */
using Codice.Client.Commands;
using Codice.Client.BaseCommands.Merge;
using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.Client.Common.Threading;

namespace PlasticGui.WorkspaceWindow.Merge
{
    public class SelectedMergeChangesGroupInfo
    {
        public int SelectedItemsCount;
        public MergeChangeInfo SelectedConflict;
        public bool IsDirectoryConflictsSelection;
        public bool IsFileConflictsSelection;
        public bool IsChangesToApplySelection;

        public bool IsXlink;
        public bool IsChanged;

        public string DiffSourceWithDestinationMenuItemText;
        public bool IsDiffSourceWithDestinationApplicable;
    }
}
