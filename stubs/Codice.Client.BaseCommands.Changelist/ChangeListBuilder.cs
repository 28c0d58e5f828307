// Stand-in for ChangeListBuilder of the client core (Codice.Client.BaseCommands.Changelist): sorts the pending
// changes into the default changelist and the user's changelists.
using System.Collections.Generic;

using Codice.Client.Commands;
using Codice.CM.WorkspaceServer.DataStore.ChangeList;
using Codice.CM.WorkspaceServer.DataStore.Merge;

namespace Codice.Client.BaseCommands.Changelist
{
    public class ChangeListBuilder
    {
        public class Options
        {
            public bool IncludeDefaultChangeListWhenEmpty;
        }

        public const string DEFAULT_CHANGELIST = "Default";

        public ChangeListBuilder(ChangedItemsMergesFinder mergesFinder)
        {
        }

        public static void AddToMountPointChanges(ChangeInfo change, List<MountPointRack> mountPointChanges)
        {
            if (mountPointChanges.Count == 0)
                mountPointChanges.Add(new MountPointRack());

            mountPointChanges[0].Changes.Add(change);
        }

        public List<ChangeList> BuildChangeLists(
            List<ChangeInfo> changes, ChangeListStorage storage, Options options)
        {
            ChangeList defaultChangeList = new ChangeList();
            defaultChangeList.Info = new ChangeListInfo();
            defaultChangeList.Info.Name = DEFAULT_CHANGELIST;
            defaultChangeList.Info.Type = ChangeListType.Default;

            List<ChangeList> userChangeLists = new List<ChangeList>();
            foreach (ChangeListInfo info in storage.ChangeLists)
            {
                ChangeList changeList = new ChangeList();
                changeList.Info = info;
                userChangeLists.Add(changeList);
            }

            foreach (ChangeInfo change in changes)
            {
                ChangeList target = userChangeLists.Find(
                    changeList => storage.PathsByChangeList[changeList.Info.Name].Contains(change.Path));
                (target ?? defaultChangeList).Changes.Add(change);
            }

            List<ChangeList> result = new List<ChangeList>();
            if (defaultChangeList.Changes.Count > 0 || options.IncludeDefaultChangeListWhenEmpty)
                result.Add(defaultChangeList);

            result.AddRange(userChangeLists.FindAll(
                changeList => changeList.Changes.Count > 0 || changeList.Info.IsPersistent));
            return result;
        }
    }
}
