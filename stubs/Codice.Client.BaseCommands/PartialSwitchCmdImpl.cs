// Stand-in for PartialSwitchCmdImpl of the client core (Codice.Client.BaseCommands): sets a (Gluon) workspace on a
// branch or one of its changesets and loads that tree; the items added, changed and deleted against the loaded tree
// are reported, files kept because they have changes on disk are the update's errors.
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.CM.Common.Update.Partial;
using Codice.CM.Server;
using Codice.CM.WorkspaceServer;
using Codice.Client.Commands;

namespace Codice.Client.BaseCommands
{
    public class PartialSwitchCmdImpl
    {
        public List<OutOfDateItemsByMount> SetSelectorAndUpdate(RepositoryInfo repInfo, WorkspaceInfo wkInfo, string branchName, SetSelectorFlags saveSelectorBeforeUpdate, UpdateProgress progress)
        {
            return SetSelectorAndUpdateToChangeset(repInfo, wkInfo, branchName,
                WorkspaceContent.GetRepository(wkInfo).GetBranch(branchName).Changeset,
                saveSelectorBeforeUpdate, progress);
        }

        public List<OutOfDateItemsByMount> SetSelectorAndUpdateToChangeset(RepositoryInfo repInfo, WorkspaceInfo wkInfo, string branchName, long changesetId, SetSelectorFlags saveSelectorBeforeUpdate, UpdateProgress progress)
        {
            RepositoryData repository = WorkspaceContent.GetRepository(wkInfo);
            Dictionary<string, RevisionInfo> loaded = WorkspaceContent.GetLoadedTree(wkInfo);
            Dictionary<string, RevisionInfo> target = repository.GetTree(changesetId).GetRevisionsByPath();

            OutOfDateItemsByMount items = new OutOfDateItemsByMount();

            foreach (KeyValuePair<string, RevisionInfo> item in target)
            {
                RevisionInfo loadedRevision;
                if (!loaded.TryGetValue(item.Key, out loadedRevision))
                    items.Added.Add(NewDifference(item.Key, item.Value, Difference.DiffNodeStatus.Added));
                else if (loadedRevision.Id != item.Value.Id && item.Value.Type != EnumRevisionType.Directory)
                    items.Changed.Add(NewDifference(item.Key, item.Value, Difference.DiffNodeStatus.Changed));
            }

            foreach (KeyValuePair<string, RevisionInfo> item in loaded)
            {
                if (!target.ContainsKey(item.Key))
                    items.Deleted.Add(NewDifference(item.Key, item.Value, Difference.DiffNodeStatus.Removed));
            }

            UpdateResult result = WorkspaceOperations.Switch(wkInfo, branchName, changesetId);

            foreach (ReportLine line in result.Messages)
                progress.ErrorMessages.Add(new ErrorMessage(line.ItemPath, line.Message));

            return new List<OutOfDateItemsByMount> { items };
        }

        public PartialSwitchCmdImpl(ICmdNotifier notifier)
        {
        }

        static Difference NewDifference(string path, RevisionInfo revInfo, Difference.DiffNodeStatus status)
        {
            Difference result = new Difference();
            result.Path = path;
            result.RevInfo = revInfo;
            result.Status = status;
            result.IsDirectory = revInfo.Type == EnumRevisionType.Directory;
            return result;
        }
    }
}
