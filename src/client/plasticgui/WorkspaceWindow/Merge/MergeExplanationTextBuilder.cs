/*
 * Builds labels used to explain a merge's contributors: a "caption - cs:id" changeset label, a
 * check for single roles, and a caption for a role value.
 */
using Codice.Client.BaseCommands.BranchExplorer;


namespace PlasticGui.WorkspaceWindow.Merge
{
    public static class MergeExplanationTextBuilder
    {
        public static string GetChangesetLabel(
            PlasticLocalization.Name contributorKey,
            long csetId)
        {
            // For a localized caption "Source" and id 42 this yields "Source - cs:42".
            return string.Format(
                "{0} - cs:{1}",
                PlasticLocalization.GetString(contributorKey),
                csetId);
        }

        /// <summary>
        /// ContributorRole is used as a bit set; only None or exactly one of Base, Source or
        /// Destination count as single, and a combination such as Source|Destination returns false.
        /// </summary>
        public static bool HasSingleRole(ContributorRole role)
        {
            switch (role)
            {
                case ContributorRole.None:
                case ContributorRole.Base:
                case ContributorRole.Source:
                case ContributorRole.Destination:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Checks bits in the order Base, Source, Destination, so Source|Destination gets the
        /// source caption; None gets an empty string.
        /// </summary>
        public static string GetContributorCaption(ContributorRole contributor)
        {
            if ((contributor & ContributorRole.Base) == ContributorRole.Base)
                return PlasticLocalization.GetString(PlasticLocalization.Name.BaseContributor);

            if ((contributor & ContributorRole.Source) == ContributorRole.Source)
                return PlasticLocalization.GetString(PlasticLocalization.Name.SrcContributor);

            if ((contributor & ContributorRole.Destination) == ContributorRole.Destination)
                return PlasticLocalization.GetString(PlasticLocalization.Name.DstContributor);

            return string.Empty;
        }
    }
}
