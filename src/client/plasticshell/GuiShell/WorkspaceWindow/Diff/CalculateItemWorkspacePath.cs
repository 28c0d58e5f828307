/*
 * Turns diff entries into local workspace paths. The entry's mount point is checked against the
 * workspace tree first. If it fails that check, the mount is replaced by one looked up by its id.
 * A MergePathResolver built over a WorkspaceNodeFinder for that mount gives the difference's
 * repository path. That path is then mapped under the workspace client path using the platform's
 * directory separator. Both public entry points invalidate the tree handler's item finder in a
 * finally block, so it runs whether they return or throw.
 */
using System.Collections.Generic;
using System.IO;

using Codice.Client.BaseCommands.Merge;
using Codice.Client.Commands;
using Codice.Client.Common;
using Codice.CM.Common;
using Codice.CM.Common.Mount;
using Codice.CM.Common.Merge;

namespace PlasticGui.WorkspaceWindow.Diff
{
    public static class CalculateItemWorkspacePath
    {
        /// <summary>
        /// Returns one path per entry, in the same order as diffs. An empty list yields an empty
        /// result, and the item finder is still invalidated.
        /// </summary>
        internal static List<string> FromClientDiffInfos(
            WorkspaceInfo wkInfo,
            List<ClientDiffInfo> diffs)
        {
            IWorkspaceTreeHandler wkTreeHandler = CmConnection.Get().GetWorkspaceTreeHandler();

            // Keyed by the mount that GetValidMountPath returns. Later entries with an equal key
            // reuse the resolver instead of building a new one.
            Dictionary<MountPointWithPath, MergePathResolver> resolvers =
                new Dictionary<MountPointWithPath, MergePathResolver>();

            List<string> result = new List<string>(diffs.Count);

            try
            {
                foreach (ClientDiffInfo diff in diffs)
                {
                    MountPointWithPath mount = GetValidMountPath(wkInfo, diff.DiffWithMount.Mount, wkTreeHandler);

                    MergePathResolver resolver = null;

                    if (!resolvers.TryGetValue(mount, out resolver))
                    {
                        resolver = BuildMergePathResolver(wkInfo, mount, wkTreeHandler);
                        resolvers.Add(mount, resolver);
                    }

                    result.Add(CalculateWorkspacePath(wkInfo, diff.DiffWithMount.Difference, resolver));
                }

                return result;
            }
            finally
            {
                // Runs once after the whole batch, whether the loop completes or throws.
                wkTreeHandler.InvalidateItemFinder(wkInfo);
            }
        }

        /// <summary>
        /// Single-difference variant. It builds a fresh resolver on every call, with no caching
        /// between calls.
        /// </summary>
        public static string FromDifference(
            WorkspaceInfo wkInfo,
            MountPointWithPath mount,
            Difference difference)
        {
            IWorkspaceTreeHandler wkTreeHandler = CmConnection.Get().GetWorkspaceTreeHandler();

            try
            {
                mount = GetValidMountPath(wkInfo, mount, wkTreeHandler);

                MergePathResolver resolver = BuildMergePathResolver(
                    wkInfo, mount, wkTreeHandler);

                return CalculateWorkspacePath(wkInfo, difference, resolver);
            }
            finally
            {
                wkTreeHandler.InvalidateItemFinder(wkInfo);
            }
        }

        /// <summary>
        /// Two steps: the resolver maps the difference to a repository path, and that path is then
        /// rebased under the workspace client path.
        /// </summary>
        static string CalculateWorkspacePath(
            WorkspaceInfo wkInfo,
            Difference difference,
            MergePathResolver resolver)
        {
            string cmPath = resolver.GetDifferencePath(difference);

            return WorkspacePath.GetWorkspacePathFromCmPath(wkInfo.ClientPath, cmPath,
                Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Keeps the given mount when its path still checks out. Otherwise it asks the tree handler
        /// for the mount registered under the same id.
        /// </summary>
        static MountPointWithPath GetValidMountPath(
            WorkspaceInfo wkInfo,
            MountPointWithPath mount,
            IWorkspaceTreeHandler wkTreeHandler)
        {
            if (IsValidMountPath(wkInfo, mount, wkTreeHandler))
                return mount;

            return wkTreeHandler.GetMountPointFromId(wkInfo, mount.Id, true);
        }

        static bool IsValidMountPath(
            WorkspaceInfo wkInfo,
            MountPointWithPath mount,
            IWorkspaceTreeHandler wkTreeHandler)
        {
            // A root mount is accepted without consulting the workspace tree.
            if (mount.IsRoot)
                return true;

            // Checks that the mount's path still leads to the item with this id under the mount
            // id's parent.
            return wkTreeHandler.IsValidCmPathForItem(
                wkInfo, mount.Id.Parent, mount.MountPath, mount.Id.Id);
        }

        static MergePathResolver BuildMergePathResolver(
            WorkspaceInfo wkInfo,
            MountPointWithPath mount,
            IWorkspaceTreeHandler wkTreeHandler)
        {
            return MergePathResolverBuilder.BuildPathResolver(mount,
                new WorkspaceNodeFinder(wkInfo, mount, wkTreeHandler));
        }
    }
}
