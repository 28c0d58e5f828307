// Stand-in for ShelvedChangesInfo of the client core (Codice.Client.BaseCommands): the shelves kept for a workspace.
using System.Collections.Generic;

using Codice.CM.Common;

namespace Codice.Client.BaseCommands
{
    public class ShelvedChangesInfo
    {
        public RepositorySpec RepSpec;

        public List<ChangesetInfo> ShelvedChanges = new List<ChangesetInfo>();
    }
}
