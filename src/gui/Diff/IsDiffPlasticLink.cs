/*
 * Classifies a link string as a diff link for a branch, changeset, label, shelveset, or a pair of
 * changesets or labels. Each test needs a valid link ending in "/diff", then looks for the type
 * word and the ".." separator anywhere in the string. The single and pair forms of changesets and
 * labels differ only by that separator.
 */
using Codice.Client.Common;

namespace PlasticGui.Diff
{
    public static class IsDiffPlasticLink
    {
        internal const string DIFF_TEXT = "/diff";
        internal const string BRANCHES_TEXT = "branches";
        internal const string CHANGESETS_TEXT = "changesets";
        internal const string LABELS_TEXT = "labels";
        internal const string SHELVESETS_TEXT = "shelvesets";
        internal const string TWO_SIDES_SEPARATOR = "..";

        /// <summary>
        /// Does not check for "..", so any diff link containing "branches" passes; LaunchDiffWindow
        /// tests this case first.
        /// </summary>
        public static bool ForBranch(string plasticlink)
        {
            return CheckIsDiffPlasticlink(plasticlink)
                   && plasticlink.Contains(BRANCHES_TEXT);
        }

        public static bool ForChangeset(string plasticlink)
        {
            return CheckIsDiffPlasticlink(plasticlink)
                   && plasticlink.Contains(CHANGESETS_TEXT)
                   && !plasticlink.Contains(TWO_SIDES_SEPARATOR);
        }

        public static bool ForLabel(string plasticlink)
        {
            return CheckIsDiffPlasticlink(plasticlink)
                   && plasticlink.Contains(LABELS_TEXT)
                   && !plasticlink.Contains(TWO_SIDES_SEPARATOR);
        }

        public static bool ForShelveset(string plasticlink)
        {
            return CheckIsDiffPlasticlink(plasticlink)
                   && plasticlink.Contains(SHELVESETS_TEXT);
        }

        public static bool ForTwoChangesets(string plasticlink)
        {
            return CheckIsDiffPlasticlink(plasticlink)
                   && plasticlink.Contains(CHANGESETS_TEXT)
                   && plasticlink.Contains(TWO_SIDES_SEPARATOR);
        }

        public static bool ForTwoLabels(string plasticlink)
        {
            return CheckIsDiffPlasticlink(plasticlink)
                   && plasticlink.Contains(LABELS_TEXT)
                   && plasticlink.Contains(TWO_SIDES_SEPARATOR);
        }

        /// <summary>
        /// The ends-with check is case-sensitive, so a link ending in "/Diff" fails.
        /// </summary>
        public static bool CheckIsDiffPlasticlink(string plasticlink)
        {
            return IsPlasticLink.Check(plasticlink)
                   && plasticlink.EndsWith(DIFF_TEXT);
        }
    }
}
