// Stand-in for MergeResolutionOptions of the client core (Codice.Client.BaseCommands.Merge), which is not part of this project.
namespace Codice.Client.BaseCommands.Merge
{
    public class MergeResolutionOptions
    {
        public MergeResolutionOptions(string resolutionType, MergeContributorType contributor, bool bMergeForced, bool bKeepSource)
        {
            Contributor = contributor;
        }

        public MergeResolutionOptions(
            string resolutionType, MergeContributorType contributor, string comparisonMethod,
            string encoding, string resultEncoding, bool bMergeForced, bool bKeepSource)
        {
            Contributor = contributor;
        }

        public readonly MergeContributorType Contributor;
    }
}
