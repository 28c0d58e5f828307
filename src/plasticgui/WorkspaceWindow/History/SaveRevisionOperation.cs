/*
 * Saves one revision's data to a file path chosen by the caller. The download runs through a
 * thread waiter while progress shows the target file name, and any error is displayed afterwards.
 * An empty path does nothing. Nothing further happens after a successful save.
 */
using System.IO;

using Codice.CM.Common;
using Codice.Client.Common;
using Codice.Client.Common.Threading;

namespace PlasticGui.WorkspaceWindow.History
{
    public static class SaveRevisionOperation
    {
        public static void SaveRevision(
            RepositorySpec repSpec,
            string path,
            HistoryRevision revision,
            IProgressControls progressControls)
        {
            if (string.IsNullOrEmpty(path))
                return;

            // Only the file name part of path goes into the progress message.
            string message = string.Format(PlasticLocalization.GetString(
                PlasticLocalization.Name.SavingRevision), Path.GetFileName(path));
            progressControls.ShowProgress(message);

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                delegate
                {
                    PlasticGui.Plastic.API.GetRevisionDataToFile(repSpec, revision, path);
                },
                delegate
                {
                    // Progress is hidden whether the save succeeded or failed.
                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }
                });
        }
    }
}
