// Stand-in for ClientMergeToResultChecker of the client core (Codice.Client.BaseCommands.Merge): whether a merge-to
// needs other merges first, and whether the GUI can start one of them.
using System.Collections.Generic;

namespace Codice.Client.BaseCommands.Merge
{
    public static class ClientMergeToResultChecker
    {
        public static bool HasNeededMerges(ClientMergeToResult result)
        {
            return result != null && result.NeededMerges.Count > 0;
        }

        public static bool CanProcessNeededMerge(List<ClientMergeToResult.MergeInfo> neededMerges)
        {
            return neededMerges.Count == 1;
        }
    }
}
