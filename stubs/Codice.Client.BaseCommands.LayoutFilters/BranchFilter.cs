// Stand-in for BranchFilter of the client core (Codice.Client.BaseCommands.LayoutFilters), which is not part of this project.
using System;
using System.Collections.Generic;

using Codice.CM.Common;

namespace Codice.Client.BaseCommands.LayoutFilters
{
    public class BranchFilter
    {
        public HashSet<Guid> IndexedBranchIds = new HashSet<Guid>();

        public List<Guid> BranchGuids { get; private set; }

        public List<string> BranchNames { get; private set; }

        public string FilterName;

        public BranchFilter() : this(new List<Guid>(), new List<string>(), null)
        {
        }

        public BranchFilter(List<Guid> branchGuids, List<string> branchNames, string filterName)
        {
            BranchGuids = branchGuids;
            BranchNames = branchNames;
            FilterName = filterName;
            IndexedBranchIds = new HashSet<Guid>(branchGuids);
        }

        public bool Contains(Guid branchGuid)
        {
            return IndexedBranchIds.Contains(branchGuid);
        }

        public List<long> GetBranchIds(List<BranchInfo> branches)
        {
            List<long> result = new List<long>();
            foreach (BranchInfo branch in branches)
            {
                if (Contains(branch.GUID))
                    result.Add(branch.Id);
            }
            return result;
        }

        public void UpdateBranchNames(List<BranchInfo> branches)
        {
            foreach (BranchInfo branch in branches)
            {
                int index = BranchGuids.IndexOf(branch.GUID);
                if (index >= 0)
                    BranchNames[index] = branch.Name;
            }
        }

        public static string Serialize(BranchFilter filter)
        {
            if (filter == null)
                return null;

            return FilterSerialization.Join(
                FilterSerialization.JoinList(filter.BranchGuids.ConvertAll(guid => guid.ToString())),
                FilterSerialization.JoinList(filter.BranchNames.ConvertAll(Uri.EscapeDataString)),
                filter.FilterName);
        }

        public static BranchFilter Deserialize(string text)
        {
            if (string.IsNullOrEmpty(text))
                return null;

            string[] parts = FilterSerialization.Split(text);
            return new BranchFilter(
                FilterSerialization.SplitList(parts[0]).ConvertAll(Guid.Parse),
                FilterSerialization.SplitList(parts[1]).ConvertAll(Uri.UnescapeDataString),
                parts[2].Length == 0 ? null : parts[2]);
        }

        public static bool AreEqual(BranchFilter x, BranchFilter y)
        {
            return Serialize(x) == Serialize(y);
        }
    }
}
