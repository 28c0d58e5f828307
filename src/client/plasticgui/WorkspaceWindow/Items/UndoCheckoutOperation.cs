/*
 * Undoes checkouts for a list of paths in one call, resolving the workspace from the first path.
 */
using System.Collections.Generic;

using Codice.Client.Commands;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.Items
{
    public static class UndoCheckoutOperation
    {
        public static void UndoPaths(List<string> paths, PlasticNotifier plasticNotifier)
        {
            // An empty list does nothing; otherwise every path is handled under the workspace of
            // the first path.
            if (paths.Count == 0)
                return;

            WorkspaceInfo wkInfo = Plastic.API.GetWorkspaceFromPath(paths[0]);

            // Only changed files of the undo are updated in the workspace, and date-time handling
            // is requested by the modifier flags.
            Plastic.API.UndoCheckout(wkInfo, paths, new List<string>(),
                UndoCheckoutModifiers.UpdateWorkspaceOnlyChangedFilesOfUndo | UndoCheckoutModifiers.UseDateTime);
        }
    }
}
