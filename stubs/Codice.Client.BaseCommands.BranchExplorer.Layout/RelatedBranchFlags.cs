// Stand-in for RelatedBranchFlags of the client core (Codice.Client.BaseCommands.BranchExplorer.Layout), which is not part of this project.
using System;

namespace Codice.Client.BaseCommands.BranchExplorer.Layout
{
    [Flags]
    public enum RelatedBranchFlags
    {
        None = 0,
        ChildrenOnly = 1,
        Descendants = 2,
        ExcludeChildrenAndDescendants = 4,
        BranchesRelatedToChildren = 8,
        BranchesRelatedToParents = 16,
        BranchesRelatedThroughMerge = 32,
        ReverseMergeLinks = 64
    }
}
