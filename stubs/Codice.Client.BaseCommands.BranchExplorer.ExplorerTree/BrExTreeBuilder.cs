// Stand-in for BrExTreeBuilder of the client core (Codice.Client.BaseCommands.BranchExplorer.ExplorerTree), which is not part of this project.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Codice.Client.BaseCommands.BranchExplorer.Layout;

namespace Codice.Client.BaseCommands.BranchExplorer.ExplorerTree
{
    public static class BrExTreeBuilder
    {
        public static class BrExFilter
        {
            public static class GuidSet
            {
                public class Readonly
                {
                    public bool Contains(Guid guid)
                    {
                        return mGuids.Contains(guid);
                    }

                    readonly HashSet<Guid> mGuids = new HashSet<Guid>();
                }
            }
        }

        public static class CustomBranchListBuilder
        {
            public static BrExFilter.GuidSet.Readonly BuildCustomBranchHashset(
                ReadOnlyCollection<BrExLayoutFilter> filters,
                ReadOnlyCollection<BrExBranch> branches,
                Indexed<BrExBranch> indexedBranches,
                ReadOnlyCollection<BrExLink> links)
            {
                throw new NotSupportedException("related-branch filtering of the branch explorer is not stood in");
            }
        }
    }
}
