// Stand-in for OutOfDateCalculator of the client core (Codice.Client.GameUI.Update), which is not part of this project.
using System;
using System.Collections.Generic;
using Codice.Client.Commands.Tree;
using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.CM.Common.Partial;
using Codice.CM.Common.Tree;
using Codice.CM.Common.Update.Partial;

namespace Codice.Client.GameUI.Update
{
    public class OutOfDateCalculator
    {
        [Flags]
        public enum Options
        {
            None = 0,
            IncludeDependenciesCheckins = 1
        }

        static Difference NewDifference(
            string path, RevisionInfo revInfo, RevisionInfo baseRevInfo, Difference.DiffNodeStatus status)
        {
            Difference result = new DiffChanged();
            result.Path = path;
            result.RevInfo = revInfo;
            result.Base = baseRevInfo;
            result.Status = status;
            result.IsDirectory = (revInfo ?? baseRevInfo).Type == EnumRevisionType.Directory;
            return result;
        }

        public class InvolvedChangedItems
        {
            public readonly HashSet<string> Paths = new HashSet<string>();
        }

        public static OutOfDateItems CalculateOutOfDateItems(
            string wkPath,
            RepositorySpec repSpec,
            TreeNode localTree,
            TreeNode serverTree,
            TreeChangedNode changedTree,
            List<FullyCheckedDirectory> fullyCheckedDirs,
            List<ErrorMessage> errorMessages,
            InvolvedChangedItems involvedChangedItems,
            Options options,
            StringComparison pathComparison,
            IComparer<string> pathSorter)
        {
            OutOfDateItemsByMount items = new OutOfDateItemsByMount();
            items.Mount = Codice.CM.Common.Mount.MountPointWithPath.BuildWorkspaceRootMountPoint(repSpec);
            OutOfDateItems result = new OutOfDateItems();

            Dictionary<long, string> localPathsByItem = new Dictionary<long, string>();
            foreach (KeyValuePair<string, RevisionInfo> local in localTree.RevisionsByPath)
                localPathsByItem[local.Value.ItemId] = local.Key;

            Dictionary<long, string> serverPathsByItem = new Dictionary<long, string>();
            foreach (KeyValuePair<string, RevisionInfo> server in serverTree.RevisionsByPath)
                serverPathsByItem[server.Value.ItemId] = server.Key;

            foreach (KeyValuePair<string, RevisionInfo> server in serverTree.RevisionsByPath)
            {
                string localPath;
                if (!localPathsByItem.TryGetValue(server.Value.ItemId, out localPath))
                {
                    items.Added.Add(NewDifference(server.Key, server.Value, null, Difference.DiffNodeStatus.Added));
                    continue;
                }

                RevisionInfo localRevision = localTree.RevisionsByPath[localPath];

                if (localPath != server.Key)
                {
                    DiffMoved moved = new DiffMoved();
                    moved.SrcPath = localPath;
                    moved.DstPath = server.Key;
                    moved.Path = server.Key;
                    moved.SrcRevInfo = localRevision;
                    moved.DstRevInfo = server.Value;
                    moved.RevInfo = server.Value;
                    moved.Base = localRevision;
                    moved.Status = Difference.DiffNodeStatus.RelocatedFrom;
                    items.Moved.Add(moved);
                }

                if (localRevision.Id == server.Value.Id || server.Value.Type == EnumRevisionType.Directory)
                    continue;

                items.Changed.Add(NewDifference(server.Key, server.Value, localRevision, Difference.DiffNodeStatus.Changed));

                if (changedTree.ChangedPaths.Contains(localPath))
                {
                    GluonFileConflict conflict = new GluonFileConflict();
                    conflict.CmPath = server.Key;
                    conflict.Mount = items.Mount;
                    conflict.Base = localRevision;
                    conflict.Source = server.Value;
                    result.AddFileConflict(conflict);
                    involvedChangedItems.Paths.Add(System.IO.Path.GetFullPath(System.IO.Path.Combine(
                        wkPath, localPath.TrimStart('/').Replace('/', System.IO.Path.DirectorySeparatorChar))));
                }
            }

            foreach (KeyValuePair<string, RevisionInfo> local in localTree.RevisionsByPath)
            {
                if (!serverPathsByItem.ContainsKey(local.Value.ItemId))
                    items.Deleted.Add(NewDifference(local.Key, null, local.Value, Difference.DiffNodeStatus.Removed));
            }

            result.AddItemsByMount(items);
            return result;
        }
    }
}
