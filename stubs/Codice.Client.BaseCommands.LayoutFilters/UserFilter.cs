// Stand-in for UserFilter of the client core (Codice.Client.BaseCommands.LayoutFilters), which is not part of this project.
using System.Collections.Generic;

using Codice.Client.Common;
using Codice.CM.Common;

namespace Codice.Client.BaseCommands.LayoutFilters
{
    public class UserFilter
    {
        public HashSet<SEID> IndexedSeids = new HashSet<SEID>();

        public List<SEID> Seids { get; private set; }

        public List<string> UserNames { get; private set; }

        public string FilterName;

        public UserFilter() : this(new List<SEID>(), null)
        {
        }

        public UserFilter(List<SEID> seids, string filterName)
        {
            Seids = seids;
            UserNames = seids.ConvertAll(seid => seid.Data);
            FilterName = filterName;
            IndexedSeids = new HashSet<SEID>(seids);
        }

        public void UpdateUserNames(List<ResolvedUser> users)
        {
            foreach (ResolvedUser user in users)
            {
                int index = Seids.IndexOf(user.Seid);
                if (index >= 0)
                    UserNames[index] = user.Name;
            }
        }

        public static string Serialize(UserFilter filter)
        {
            if (filter == null)
                return null;

            return FilterSerialization.Join(
                FilterSerialization.JoinList(filter.Seids.ConvertAll(seid => seid.Data)),
                filter.FilterName);
        }

        public static UserFilter Deserialize(string text)
        {
            if (string.IsNullOrEmpty(text))
                return null;

            string[] parts = FilterSerialization.Split(text);
            return new UserFilter(
                FilterSerialization.SplitList(parts[0]).ConvertAll(data => new SEID(data)),
                parts[1].Length == 0 ? null : parts[1]);
        }

        public static bool AreEqual(UserFilter x, UserFilter y)
        {
            return Serialize(x) == Serialize(y);
        }
    }
}
