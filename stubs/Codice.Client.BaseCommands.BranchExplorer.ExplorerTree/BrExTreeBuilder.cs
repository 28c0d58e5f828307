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
                    public Readonly(IEnumerable<Guid> guids)
                    {
                        mGuids = new HashSet<Guid>(guids);
                    }

                    public bool Contains(Guid guid)
                    {
                        return mGuids.Contains(guid);
                    }

                    readonly HashSet<Guid> mGuids;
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
                // The filtered branches, with their child branches (and theirs, for descendants); excluding
                // drops the branches whose head was merged into another branch (integrated).
                Dictionary<long, Guid> branchOfChangeset = new Dictionary<long, Guid>();
                foreach (BrExBranch branch in branches)
                    foreach (BrExChangeset changeset in branch.Changesets)
                        branchOfChangeset[changeset.Id] = branch.Guid;

                HashSet<Guid> result = new HashSet<Guid>();
                foreach (BrExLayoutFilter filter in filters)
                {
                    result.UnionWith(filter.BranchGuids);

                    HashSet<Guid> parents = new HashSet<Guid>(filter.BranchGuids);
                    while ((filter.Flags & (RelatedBranchFlags.ChildrenOnly | RelatedBranchFlags.Descendants)) != 0 &&
                        parents.Count > 0)
                    {
                        HashSet<Guid> children = new HashSet<Guid>();
                        foreach (BrExBranch branch in branches)
                        {
                            Guid parent;
                            if (branchOfChangeset.TryGetValue(branch.BaseChangeset, out parent) &&
                                parents.Contains(parent) && result.Add(branch.Guid))
                                children.Add(branch.Guid);
                        }
                        parents = (filter.Flags & RelatedBranchFlags.Descendants) != 0 ? children : new HashSet<Guid>();
                    }

                    if ((filter.Flags & RelatedBranchFlags.ExcludeChildrenAndDescendants) == 0)
                        continue;

                    foreach (BrExLink link in links)
                    {
                        Guid source;
                        if (branchOfChangeset.TryGetValue(link.SourceChangeset.Id, out source) &&
                            indexedBranches.Items[source].Changesets[indexedBranches.Items[source].Changesets.Count - 1] == link.SourceChangeset)
                            result.Remove(source);
                    }
                }

                return new BrExFilter.GuidSet.Readonly(result);
            }
        }
    }
}
