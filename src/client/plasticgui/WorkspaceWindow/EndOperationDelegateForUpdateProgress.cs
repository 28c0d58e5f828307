/*
 * Delegate type for a void callback that receives an UpdateProgress.
 */
using Codice.Client.BaseCommands;

namespace PlasticGui.WorkspaceWindow
{
    public delegate void EndOperationDelegateForUpdateProgress(UpdateProgress progress);
}
