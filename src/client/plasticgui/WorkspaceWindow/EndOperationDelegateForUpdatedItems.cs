/*
 * Delegate type for a void callback that receives a list of updated item strings.
 */
using System.Collections.Generic;

namespace PlasticGui.WorkspaceWindow
{
    public delegate void EndOperationDelegateForUpdatedItems(List<string> updatedItems);
}
