/*
 * Opens the content of a merge difference's revision in a file viewer. ForDifference runs the
 * download through a thread waiter and then, in a second delegate, either opens the downloaded
 * file or shows the exception.
 */
using System.IO;

using Codice.CM.Common;
using Codice.CM.Common.Merge;

using Codice.Client.Common;
using Codice.Client.Common.Threading;

using PlasticGui.WorkspaceWindow.Items;

namespace PlasticGui.WorkspaceWindow.Merge
{
    public static partial class OpenRevision
    {
        public static void ForDifference(
            RepositorySpec repSpec,
            Difference difference)
        {
            // Shared by both delegates: written by the download step and read after it by the
            // completion step.
            string path = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();

            waiter.Execute(
                delegate
                {
                    path = DownloadRevisionToTmpPath(
                        repSpec, difference.Path, difference.RevInfo);
                },
                delegate
                {
                    // A failed download leaves path unset, so the file is opened only when the
                    // waiter recorded no exception.
                    if (waiter.Exception == null)
                    {
                        OpenOperation.OpenFile(path);
                        return;
                    }

                    ExceptionsHandler.DisplayException(waiter.Exception);
                });
        }

        /// <summary>
        /// Writes the revision's data to a temp path derived from the item name and revision, and
        /// returns that path for opening.
        /// </summary>
        static string DownloadRevisionToTmpPath(
            RepositorySpec repSpec, string name, RevisionInfo revision)
        {
            string workspaceTmpPath = GetTmpFileNameBasedOnRevisionName(name, revision);

            Plastic.API.GetRevisionDataToFile(
                repSpec,
                revision,
                workspaceTmpPath);

            return workspaceTmpPath;
        }

        const string REVISION_NUMBER_SEPARATOR = "_";
    }
}
