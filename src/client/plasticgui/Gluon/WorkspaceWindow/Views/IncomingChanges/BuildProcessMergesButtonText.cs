/*
 * Chooses the label of the main incoming-changes button: resolve conflicts when conflicts need
 * attention, and update workspace otherwise.
 */
namespace PlasticGui.Gluon.WorkspaceWindow.Views.IncomingChanges
{
    public static class BuildProcessMergesButtonText
    {
        public static string Get(IncomingChangesTree incomingChangesTree)
        {
            if (incomingChangesTree.IsEmpty())
            {
                return PlasticLocalization.GetString(
                    PlasticLocalization.Name.UpdateWorkspace);
            }

            // A tree holding only a Conflicted category gets the resolve label even when none of
            // its changes is checked. In mixed trees, only a checked conflict switches the label.
            if (incomingChangesTree.GetNodes().Count == 1 &&
                incomingChangesTree.GetNodes()[0].CategoryType == IncomingChangeCategory.Type.Conflicted)
            {
                return PlasticLocalization.GetString(
                    PlasticLocalization.Name.ResolveConflictsButton);
            }

            if (CheckedIncomingChanges.HasConflicts(incomingChangesTree))
                return PlasticLocalization.GetString(
                    PlasticLocalization.Name.ResolveConflictsButton);

            return PlasticLocalization.GetString(
                PlasticLocalization.Name.UpdateWorkspace);
        }
    }
}
