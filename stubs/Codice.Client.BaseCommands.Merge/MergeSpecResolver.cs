// Stand-in for MergeSpecResolver of the client core (Codice.Client.BaseCommands.Merge): the object specs of a merge's
// source and destination.
using Codice.Client.Common;
using Codice.CM.Common;

namespace Codice.Client.BaseCommands.Merge
{
    public static class MergeSpecResolver
    {
        public static RepObjectSpec ResolveMergeSourceSpec(string spec, RepositorySpec repSpec, object unused)
        {
            if (spec == null)
                return null;

            return new SpecGenerator().GetObjectSpec(spec, null) as RepObjectSpec;
        }

        public static BranchSpec GetDestinationSpec(string spec, RepositoryInfo repInfo, object unused)
        {
            return new SpecGenerator().GetObjectSpec(spec, null) as BranchSpec;
        }
    }
}
