// Stand-in for IsWorkspaceChangesetDeleted of the client core (Codice.CM.WorkspaceServer), which is not part of this project.
using System;

using Codice.CM.Common;

namespace Codice.CM.WorkspaceServer
{
    public static class IsWorkspaceChangesetDeleted
    {
        public static bool Check(WorkspaceInfo wkInfo)
        {
            try
            {
                WorkspaceContent.GetRepository(wkInfo).GetChangeset(WorkspaceContent.GetLoadedChangeset(wkInfo));
                return false;
            }
            catch (InvalidOperationException)
            {
                return true;
            }
        }
    }
}
