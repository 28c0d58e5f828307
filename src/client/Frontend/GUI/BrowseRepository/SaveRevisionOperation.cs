/*
 * Saves one revision's data to a chosen path on a background thread while showing progress with
 * the file's name. It then hides the progress and reports any failure.
 */
using System;
using System.IO;

using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.BrowseRepository
{
    public static class SaveRevisionOperation
    {
        public static void SaveRevision(
            RepositorySpec repSpec,
            string path,
            RevisionInfo revision,
            IProgressControls progressControls)
        {
            // An empty or null path returns before any progress is shown.
            if (string.IsNullOrEmpty(path))
                return;

            string progressMessage = string.Format(
                PlasticLocalization.GetString(PlasticLocalization.Name.SavingRevision),
                Path.GetFileName(path));

            progressControls.ShowProgress(progressMessage);

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();

            waiter.Execute(
                delegate
                {
                    Plastic.API.GetRevisionDataToFile(repSpec, revision, path);
                },
                delegate
                {
                    // Progress is hidden on success and failure alike; only a failure shows
                    // anything more.
                    progressControls.HideProgress();

                    if (waiter.Exception == null)
                        return;

                    ExceptionsHandler.DisplayException(waiter.Exception);
                });
        }
    }
}
