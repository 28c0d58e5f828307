/*
 * Downloads revisions of a file from the repository into the temp directory and then opens each
 * copy. A copy can be opened with the default application, with a given executable, or with an
 * external tool. Each revision gets its own thread waiter: the first delegate downloads the data,
 * and the second shows any error or else opens the file. The temp name is the file's base name,
 * then "_", then the revision's changeset, then the original extension.
 */
using System.Collections.Generic;
using System.IO;

using Codice.CM.Common;
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using PlasticGui.WorkspaceWindow.ExternalTools;
using PlasticGui.WorkspaceWindow.Items;

namespace PlasticGui.WorkspaceWindow.History
{
    public static class OpenRevisionOperation
    {
        public static void Open(
            RepositorySpec repSpec,
            string fileName,
            List<HistoryRevision> revisions)
        {
            // A null or empty list does nothing. Otherwise each revision is downloaded and opened
            // on its own, so one failure does not stop the others.
            if (revisions == null || revisions.Count == 0)
                return;

            foreach (HistoryRevision revision in revisions)
                OpenRevision(repSpec, fileName, revision);
        }

        public static void OpenWith(
            RepositorySpec repSpec,
            string exePath,
            string fileName,
            List<HistoryRevision> revisions)
        {
            if (revisions == null || revisions.Count == 0)
                return;

            // Without an executable path nothing is downloaded at all.
            if (string.IsNullOrEmpty(exePath))
                return;

            foreach (HistoryRevision revision in revisions)
                OpenWithRevision(repSpec, fileName, revision, exePath);
        }

        public static void OpenRevision(
            RepositorySpec repSpec,
            string fileName,
            HistoryRevision revision)
        {
            string path = null;
            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                delegate
                {
                    path = DownloadRevisionToTmpPath(repSpec, fileName, revision);
                },
                delegate
                {
                    // On a download error the error is shown and the file is not opened.
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }
                    OpenOperation.OpenFile(path);
                });
        }

        public static void LaunchExternalToolOnRevisions(
            RepositorySpec repSpec,
            string wkPath,
            string fileName,
            List<HistoryRevision> revisions,
            ExternalTool tool)
        {
            if (revisions == null || revisions.Count == 0)
                return;

            foreach (HistoryRevision revision in revisions)
            {
                DoLaunchExternalToolOnRevision(repSpec, wkPath, fileName, revision, tool);
            }
        }

        static void DoLaunchExternalToolOnRevision(
            RepositorySpec repSpec,
            string wkPath,
            string fileName,
            HistoryRevision revision,
            ExternalTool tool)
        {
            string revPath = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                delegate
                {
                    revPath = DownloadRevisionToTmpPath(repSpec, fileName, revision);
                },
                delegate
                {
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // The tool gets the downloaded path, the repository spec as text, and the
                    // workspace path, in that order.
                    LaunchExternalToolOperation.Run(tool, revPath, repSpec.ToString(), wkPath);
                });
        }

        static void OpenWithRevision(
            RepositorySpec repSpec,
            string fileName,
            HistoryRevision revision,
            string exePath)
        {
            string path = null;
            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                delegate
                {
                    path = DownloadRevisionToTmpPath(repSpec, fileName, revision);
                },
                delegate
                {
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }
                    OpenOperation.OpenFileWith(exePath, path);
                });
        }

        /// <summary>
        /// Writes the revision data to the temp path and returns that path for the caller to open.
        /// </summary>
        static string DownloadRevisionToTmpPath(
            RepositorySpec repSpec,
            string name,
            HistoryRevision revision)
        {
            string tmpFileName = GetTmpFileNameBasedOnRevisionName(name, revision);
            PlasticGui.Plastic.API.GetRevisionDataToFile(repSpec, revision, tmpFileName);
            return tmpFileName;
        }

        /// <summary>
        /// Only the file name part of name is kept. For example, "src/Foo.cs" at changeset 42
        /// becomes "Foo_42.cs" in the temp directory, so the same file at the same changeset always
        /// maps to the same path.
        /// </summary>
        static string GetTmpFileNameBasedOnRevisionName(
            string name,
            HistoryRevision revision)
        {
            string revName =
                Path.GetFileNameWithoutExtension(name) +
                REVISION_NUMBER_SEPARATOR + revision.ChangeSet +
                Path.GetExtension(name);

            return Path.Combine(Path.GetTempPath(), revName);
        }

        const string REVISION_NUMBER_SEPARATOR = "_";
    }
}
