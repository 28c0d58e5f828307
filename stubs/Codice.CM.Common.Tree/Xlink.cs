// Stand-in for Xlink of the client core (Codice.CM.Common.Tree), which is not part of this project.
using System;

namespace Codice.CM.Common.Tree
{
    public class Xlink
    {
        public bool Writable;

        public string Root;

        public RepositorySpec RepSpec;

        public Guid ChangesetGuid;

        public Guid GUID;
    }
}
