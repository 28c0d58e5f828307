// Stand-in for ItemMergeInfo of the client core (Codice.Client.Commands), which is not part of this project.
using System.Collections.Generic;

using Codice.CM.Common;

namespace Codice.Client.Commands
{
    public class ItemMergeInfo
    {
        public bool IsMerged;
        public bool IsModifiedOnBranch;
        public bool IsReplaced;
        public bool IsCopied;
        public RevisionInfo CopiedRevision;
        public List<RevisionMerge> Merges = new List<RevisionMerge>();
    }
}
