// Stand-in for WorkspaceXlinks of the client core (Codice.Client.Commands), which is not part of this project.
using System.Collections.Generic;

namespace Codice.Client.Commands
{
    public class WorkspaceXlinks
    {
        public List<WorkspaceXlink> GetXLinksList()
        {
            return mXlinks;
        }

        readonly List<WorkspaceXlink> mXlinks = new List<WorkspaceXlink>();
    }
}
