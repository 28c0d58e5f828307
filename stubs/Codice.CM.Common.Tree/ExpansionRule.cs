// Stand-in for ExpansionRule of the client core (Codice.CM.Common.Tree): an xlink expansion rule, the branch of the
// linked repository that follows a branch of the linking one.
using System;

namespace Codice.CM.Common.Tree
{
    public class ExpansionRule
    {
        public Guid Branch;
        public Guid TargetBranch;
        public bool bIsUserDefined;
    }
}
