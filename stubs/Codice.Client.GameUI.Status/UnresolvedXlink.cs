// Stand-in for UnresolvedXlink of the client core (Codice.Client.GameUI.Status), which is not part of this project.
using System;
using Codice.CM.Common;

namespace Codice.Client.GameUI.Status
{
    public class UnresolvedXlink
    {
        public Guid ChangesetGuid;
        public RepositorySpec RepSpec;
    }
}
