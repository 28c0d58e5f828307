/*
 * Decides whether a search pattern matches a shape's displayed text, and whether that match is
 * exact, using case-insensitive ordinal comparison. When full branch names are hidden, a branch is
 * matched on its short name from the BrExBranch tag instead of its caption. Changesets that fail
 * on their caption are tried again on their Guid text.
 */
using Codice.Client.BaseCommands.BranchExplorer;
using Codice.Client.BaseCommands.BranchExplorer.Layout;

namespace PlasticGui.WorkspaceWindow.BranchExplorer
{
    public static class SearchMatch
    {
        public static bool Matches(string pattern, CaptionedObjectDrawInfo drawInfo, DisplayOptions displayOptions, out bool isExact)
        {
            // Returns directly so that the short name alone decides the match. This keeps the
            // search consistent with what is drawn when full names are hidden.
            if (drawInfo is BranchDrawInfo &&
                !displayOptions.DisplayFullBranchNames)
                return Matches(pattern, ((BrExBranch)drawInfo.Tag).Name, out isExact);

            if (Matches(pattern, drawInfo.Caption, out isExact))
                return true;

            // Only changesets get the Guid fallback; a branch or label whose caption does not
            // match returns false.
            if (drawInfo is ChangesetDrawInfo)
                return Matches(pattern, drawInfo.Guid.ToString(), out isExact);

            return false;
        }

        /// <summary>
        /// A substring anywhere in the caption counts as a match, and exact means equal apart from
        /// case. For example, pattern "Main" against "/main" matches but is not exact, while
        /// "/MAIN" is exact.
        /// </summary>
        static bool Matches(string pattern, string caption, out bool isExact)
        {
            if (caption.IndexOf(pattern, System.StringComparison.OrdinalIgnoreCase) == -1)
            {
                isExact = false;
                return false;
            }

            isExact = caption.Equals(pattern, System.StringComparison.OrdinalIgnoreCase);
            return true;
        }
    }
}
