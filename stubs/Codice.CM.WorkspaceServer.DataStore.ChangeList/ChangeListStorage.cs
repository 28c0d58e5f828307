// Stand-in for ChangeListStorage of the client core (Codice.CM.WorkspaceServer.DataStore.ChangeList), which is not part of this project.
using System;

using Codice.CM.Common;

namespace Codice.CM.WorkspaceServer.DataStore.ChangeList
{
    public class ChangeListStorage
    {
        public static ChangeListStorage CreateFromWorkspace(WorkspaceInfo wkInfo)
        {
            throw new NotSupportedException("CreateFromWorkspace is not stood in");
        }

        public object LoadChangeListFromName(string changelistName, bool bIncludeHidden)
        {
            throw new NotSupportedException("LoadChangeListFromName is not stood in");
        }
    }
}
