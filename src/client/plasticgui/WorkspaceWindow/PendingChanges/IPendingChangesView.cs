/*
 * View callbacks used by pending changes logic: set or clear comments, linked tasks and checked
 * items, decide whether dependencies are included for an operation, and get search matches for a
 * path.
 */
using System.Collections.Generic;

using Codice.Client.BaseCommands;

namespace PlasticGui.WorkspaceWindow.PendingChanges
{
    public interface IPendingChangesView
    {
        void SetDefaultComment(string defaultComment);
        void ClearComments();
        void CleanLinkedTasks();
        void CleanCheckedElements(List<ChangeInfo> checkedChanges);
        void ClearChangesToCheck(List<string> changes);
        bool IncludeDependencies(IList<ChangeDependencies> changesDependencies, string operation);
        SearchMatchesData AskForMatches(string changePath);
    }
}
