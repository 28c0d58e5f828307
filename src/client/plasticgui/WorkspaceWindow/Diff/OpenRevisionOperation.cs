/*
 * Opens diff revisions outside the diff view. Each selected revision is downloaded to a temporary
 * file, then opened with the default handler, opened with a given executable, or passed to an
 * external tool. The list methods pair repSpecs[i] with revisions[i] and start one waiter per
 * revision. In each waiter, the work delegate downloads the file into a local that both delegates
 * capture. The completion delegate then either uses that path or displays the exception.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.CM.Common;

using PlasticGui.WorkspaceWindow.ExternalTools;
using PlasticGui.WorkspaceWindow.Items;

namespace PlasticGui.WorkspaceWindow.Diff
{
    public static class OpenRevisionOperation
    {
        const string REVISION_NUMBER_SEPARATOR = "_";

        public static void Open(
            List<RepositorySpec> repSpecs,
            List<ClientDiffInfo> revisions)
        {
            if (revisions == null || revisions.Count == 0)
                return;

            // Indexes revisions by the repSpecs count, so revisions needs at least as many entries
            // as repSpecs.
            for (int i = 0; i < repSpecs.Count; i++)
                OpenRevision(repSpecs[i], revisions[i]);
        }

        public static void OpenWith(
            List<RepositorySpec> repSpecs,
            string exePath,
            List<ClientDiffInfo> revisions)
        {
            if (revisions == null || revisions.Count == 0)
                return;

            // Without an executable, nothing is opened.
            if (string.IsNullOrEmpty(exePath))
                return;

            for (int i = 0; i < repSpecs.Count; i++)
                OpenWithRevision(repSpecs[i], revisions[i], exePath);
        }

        public static void OpenRevision(
            RepositorySpec repSpec,
            ClientDiffInfo revision)
        {
            // Declared outside the delegates so the completion delegate can read the path that the
            // download set.
            string tmpPath = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                delegate
                {
                    tmpPath = DownloadRevisionToTmpPath(repSpec, revision);
                },
                delegate
                {
                    // After a failed download the file is not opened; the error is displayed
                    // instead.
                    if (waiter.Exception == null)
                    {
                        OpenOperation.OpenFile(tmpPath);
                        return;
                    }

                    ExceptionsHandler.DisplayException(waiter.Exception);
                });
        }

        public static void LaunchExternalToolOnRevisions(
            List<RepositorySpec> repSpecs,
            string wkPath,
            List<ClientDiffInfo> revisions,
            ExternalTool tool)
        {
            if (revisions == null || revisions.Count == 0)
                return;

            // Starts one download and launch per revision, each with its own waiter.
            for (int i = 0; i < repSpecs.Count; i++)
            {
                DoLaunchExternalToolOnRevision(
                    repSpecs[i], wkPath, revisions[i], tool);
            }
        }

        static void DoLaunchExternalToolOnRevision(
            RepositorySpec repSpec,
            string wkPath,
            ClientDiffInfo revision,
            ExternalTool tool)
        {
            string tmpPath = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                delegate
                {
                    tmpPath = DownloadRevisionToTmpPath(repSpec, revision);
                },
                delegate
                {
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // The tool receives the temp file, the repository spec as text and the
                    // workspace path.
                    LaunchExternalToolOperation.Run(
                        tool, tmpPath, repSpec.ToString(), wkPath);
                });
        }

        static void OpenWithRevision(
            RepositorySpec repSpec,
            ClientDiffInfo revision,
            string exePath)
        {
            string tmpPath = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                delegate
                {
                    tmpPath = DownloadRevisionToTmpPath(repSpec, revision);
                },
                delegate
                {
                    if (waiter.Exception == null)
                    {
                        OpenOperation.OpenFileWith(exePath, tmpPath);
                        return;
                    }

                    ExceptionsHandler.DisplayException(waiter.Exception);
                });
        }

        static string DownloadRevisionToTmpPath(
            RepositorySpec repSpec,
            ClientDiffInfo revision)
        {
            string tempPath = GetTempFileNameBasedOnRevisionPath(revision);

            // Writes the revision's content to the temp path through the client API, then returns
            // that path.
            Plastic.API.GetRevisionDataToFile(
                repSpec,
                revision.DiffWithMount.Difference.RevInfo,
                tempPath);

            return tempPath;
        }

        /// <summary>
        /// Builds name_changeset.ext in the system temp folder, so Foo.cs from changeset 25 becomes
        /// Foo_25.cs. The same file at the same changeset always maps to the same path.
        /// </summary>
        static string GetTempFileNameBasedOnRevisionPath(
            ClientDiffInfo revision)
        {
            string modifiedFileName = Path.GetFileNameWithoutExtension(revision.PathString) +
                REVISION_NUMBER_SEPARATOR +
                revision.DiffWithMount.Difference.RevInfo.Changeset.ToString() +
                Path.GetExtension(revision.PathString);

            return Path.Combine(Path.GetTempPath(), modifiedFileName);
        }
    }
}
