// Stand-in for SelectorHandler of the client core (Codice.Client.Commands), which is not part of this project.
using System;

using Codice.CM.Common;

namespace Codice.Client.Commands
{
    public class SelectorHandler
    {
        public static SelectorHandler Get()
        {
            throw new NotSupportedException("Get is not stood in");
        }

        public RepositorySpec GetRepositorySpec(WorkspaceInfo wkInfo)
        {
            throw new NotSupportedException("GetRepositorySpec is not stood in");
        }
    }
}
