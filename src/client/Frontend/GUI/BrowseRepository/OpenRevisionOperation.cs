/*
 * Opens repository revisions outside the browser. Each revision is first downloaded to a temporary
 * file named after the item and its changeset. It is then opened with the default handler, with a
 * given program, or through an external tool. Each revision gets its own background download,
 * whose completion callback either acts on the file or shows the download error.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.CM.Common;
using Codice.CM.Common.Tree;
using PlasticGui.WorkspaceWindow.Items;
using PlasticGui.WorkspaceWindow.ExternalTools;

namespace PlasticGui.WorkspaceWindow.BrowseRepository
{
    public static class OpenRevisionOperation
    {
        /// <summary>
        /// repSpecs and nodes are parallel lists: the spec at each index belongs to the node at
        /// that index, and the loop runs over the count of repSpecs.
        /// </summary>
        public static void Open(
            List<RepositorySpec> repSpecs,
            List<TreeNode> nodes)
        {
            if (nodes == null || nodes.Count == 0)
                return;

            for (int i = 0; i < repSpecs.Count; i ++)
                OpenRevision(repSpecs[i], nodes[i]);
        }

        /// <summary>
        /// Does nothing when there are no nodes or no program path.
        /// </summary>
        public static void OpenWith(
            List<RepositorySpec> repSpecs,
            string exePath,
            List<TreeNode> nodes)
        {
            if (nodes == null || nodes.Count == 0)
                return;

            if (string.IsNullOrEmpty(exePath))
                return;

            for (int i = 0; i < repSpecs.Count; i ++)
                OpenWithRevision(repSpecs[i], nodes[i], exePath);
        }

        public static void OpenRevision(
            RepositorySpec repSpec,
            TreeNode node)
        {
            string path = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();

            // The download runs in the first delegate. The second runs after it and opens the file
            // only if no exception was recorded.
            waiter.Execute(
                delegate
                {
                    path = DownloadRevisionToTmpPath(repSpec, node.Name, node.RevInfo);
                },
                delegate
                {
                    if (waiter.Exception == null)
                        OpenOperation.OpenFile(path);
                    else
                        ExceptionsHandler.DisplayException(waiter.Exception);
                });
        }

        /// <summary>
        /// Uses the same parallel-list pairing as Open, with one download and tool launch per node.
        /// </summary>
        public static void LaunchExternalToolOnRevisions(
            List<RepositorySpec> repSpecs,
            string wkPath,
            List<TreeNode> nodes,
            ExternalTool tool)
        {
            if (nodes == null || nodes.Count == 0)
                return;

            for (int i = 0; i < repSpecs.Count; i ++)
            {
                DoLaunchExternalToolOnRevision(
                    repSpecs[i], wkPath, nodes[i], tool);
            }

        }

        static void DoLaunchExternalToolOnRevision(
            RepositorySpec repSpec,
            string wkPath,
            TreeNode node,
            ExternalTool tool)
        {
            string path = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();

            waiter.Execute(
                delegate
                {
                    path = DownloadRevisionToTmpPath(repSpec, node.Name, node.RevInfo);
                },
                delegate
                {
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // The tool receives the temporary file path, the repository spec as text and
                    // the workspace path.
                    LaunchExternalToolOperation.Run(tool, path, repSpec.ToString(), wkPath);
                });
        }

        static void OpenWithRevision(
            RepositorySpec repSpec,
            TreeNode node,
            string exePath)
        {
            string path = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();

            waiter.Execute(
                delegate
                {
                    path = DownloadRevisionToTmpPath(repSpec, node.Name, node.RevInfo);
                },
                delegate
                {
                    if (waiter.Exception == null)
                        OpenOperation.OpenFileWith(exePath, path);
                    else
                        ExceptionsHandler.DisplayException(waiter.Exception);
                });
        }

        /// <summary>
        /// Writes the revision data to the temporary path and returns that path for the completion
        /// callback to use.
        /// </summary>
        static string DownloadRevisionToTmpPath(
            RepositorySpec repSpec,
            string name,
            RevisionInfo revision)
        {
            string path = GetTmpFileNameBasedOnRevisionName(name, revision);

            Plastic.API.GetRevisionDataToFile(repSpec, revision, path);

            return path;
        }

        /// <summary>
        /// Example: item "Foo.cs" in changeset 42 gives "Foo_42.cs" in the temp folder, and an item
        /// without an extension gives "Foo_42".
        /// </summary>
        static string GetTmpFileNameBasedOnRevisionName(
            string name,
            RevisionInfo revision)
        {
            string tmpFileName =
                Path.GetFileNameWithoutExtension(name) +
                REVISION_NUMBER_SEPARATOR +
                revision.Changeset.ToString() +
                Path.GetExtension(name);

            return Path.Combine(Path.GetTempPath(), tmpFileName);
        }

        const string REVISION_NUMBER_SEPARATOR = "_";
    }
}
