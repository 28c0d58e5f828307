/*
 * Field pair: a boolean Result and the ChangeInfo selected with it.
 */
using Codice.Client.BaseCommands;

namespace PlasticGui.WorkspaceWindow.PendingChanges
{
    public class SearchMatchesData
    {
        public bool Result;
        public ChangeInfo SelectedChange;
    }
}
