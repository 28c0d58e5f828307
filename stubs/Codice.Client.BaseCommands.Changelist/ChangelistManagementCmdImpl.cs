// Stand-in for ChangelistManagementCmdImpl of the client core (Codice.Client.BaseCommands.Changelist): creates,
// edits, deletes and lists the user's changelists of a workspace.
using System;
using System.Collections.Generic;

using Codice.Client.Commands;
using Codice.CM.Common;
using Codice.CM.WorkspaceServer.DataStore.ChangeList;

namespace Codice.Client.BaseCommands.Changelist
{
    public class ChangelistManagementCmdImpl
    {
        public ChangelistManagementCmdImpl(ICmdNotifier notifier)
        {
        }

        public void AddUserDefinedChangelist(
            WorkspaceInfo wkInfo, string name, string description, bool isPersistent)
        {
            ChangeListStorage storage = ChangeListStorage.CreateFromWorkspace(wkInfo);

            if (storage.LoadChangeListFromName(name, true) != null)
                throw new InvalidOperationException(string.Format(
                    "The changelist '{0}' already exists.", name));

            ChangeListInfo info = new ChangeListInfo();
            info.Name = name;
            info.Description = description ?? string.Empty;
            info.IsPersistent = isPersistent;

            storage.ChangeLists.Add(info);
            storage.PathsByChangeList[name] = new List<string>();
            storage.Save();
        }

        public void DeleteUserDefinedChangelist(WorkspaceInfo wkInfo, string name)
        {
            ChangeListStorage storage = ChangeListStorage.CreateFromWorkspace(wkInfo);
            storage.ChangeLists.Remove(GetChangeList(storage, name));
            storage.PathsByChangeList.Remove(name);
            storage.Save();
        }

        public void EditUserDefinedChangelist(
            WorkspaceInfo wkInfo, string name, EditChangelistAction action,
            string value, Persistence persistence)
        {
            ChangeListStorage storage = ChangeListStorage.CreateFromWorkspace(wkInfo);
            ChangeListInfo info = GetChangeList(storage, name);

            info.IsPersistent = persistence == Persistence.Persistent;

            if (action == EditChangelistAction.Description)
                info.Description = value;

            if (action == EditChangelistAction.Name)
            {
                info.Name = value;
                storage.PathsByChangeList[value] = storage.PathsByChangeList[name];
                storage.PathsByChangeList.Remove(name);
            }

            storage.Save();
        }

        public List<string> GetUserDefinedChangeLists(WorkspaceInfo wkInfo)
        {
            return ChangeListStorage.CreateFromWorkspace(wkInfo).ChangeLists.ConvertAll(info => info.Name);
        }

        static ChangeListInfo GetChangeList(ChangeListStorage storage, string name)
        {
            ChangeListInfo result = storage.LoadChangeListFromName(name, false);

            if (result == null)
                throw new InvalidOperationException(string.Format(
                    "The changelist '{0}' does not exist.", name));

            return result;
        }
    }
}
