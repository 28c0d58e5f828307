/*
 * Changes the revision type of each given workspace path on a background thread while progress is
 * shown, then refreshes the items view with those paths selected. Paths are processed in order,
 * and the loop stops at the first exception. That exception is displayed, earlier paths stay
 * changed, and the view is not refreshed.
 */
using System.Collections.Generic;

using Codice.Client.BaseCommands;
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.Utils;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.Items
{
    public static class ChangeRevisionTypeOperation
    {
        public static void Run(
            WorkspaceInfo wkInfo,
            IItemsRefreshableView itemsView,
            IProgressControls progressControls,
            EnumRevisionType type,
            List<string> paths)
        {
            progressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.ChangingRevisionType));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                    {
                        foreach (string path in paths)
                        {
                            Plastic.API.ChangeRevisionType(wkInfo, path, type);
                        }
                    },
                /*afterOperationDelegate*/ delegate
                    {
                        progressControls.HideProgress();

                        if (waiter.Exception != null)
                        {
                            ExceptionsHandler.DisplayException(waiter.Exception);
                            return;
                        }
        
                        // Reached only when every path was changed without an exception.
                        itemsView.RefreshAndSelect(paths);
                    });
        }
    }
}
