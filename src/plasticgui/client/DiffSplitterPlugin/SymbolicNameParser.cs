/*
 * Splits symbolic names of the form "path#br:spec" or "path#cs:spec" into a path and a contributor
 * spec. GetCommonPath returns the shared path when both sides have the same one, and
 * GetContributorSpecs uses that result to decide whether to show only the spec part or the full
 * names.
 */
namespace XDiffGui
{
    public static class SymbolicNameParser
    {
        public static string GetCommonPath(string leftSymbolicName, string rightSymbolicName)
        {
            string leftPath = GetPathFromSymbolicName(leftSymbolicName);
            string rightPath = GetPathFromSymbolicName(rightSymbolicName);

            if (leftPath.Equals(rightPath))
                return leftPath;

            return null;
        }

        public static void GetContributorSpecs(string leftSymbolicName, string rightSymbolicName,
            out string leftContributor, out string rightContributor)
        {
            // When the paths differ or no path is shared, the full symbolic names are returned so
            // the two sides can still be told apart.
            if (string.IsNullOrEmpty(GetCommonPath(leftSymbolicName, rightSymbolicName)))
            {
                leftContributor = leftSymbolicName;
                rightContributor = rightSymbolicName;
            }
            else
            {
                leftContributor = GetContributorSpecFromSymbolicName(leftSymbolicName);
                rightContributor = GetContributorSpecFromSymbolicName(rightSymbolicName);
            }
        }

        static string GetContributorSpecFromSymbolicName(string symbolicName)
        {
            int separatorIndex = GetSeparatorIndex(symbolicName);

            if (separatorIndex == -1)
                return symbolicName;

            // Only the "#" is dropped: "/src/a.cs#br:/main" gives "br:/main".
            return symbolicName.Substring(separatorIndex + 1, symbolicName.Length - separatorIndex - 1);
        }

        static string GetPathFromSymbolicName(string symbolicName)
        {
            int separatorIndex = GetSeparatorIndex(symbolicName);

            // A name without either separator counts as all path, so two equal plain names count
            // as a common path.
            if (separatorIndex == -1)
                return symbolicName;

            return symbolicName.Substring(0, separatorIndex);
        }

        static int GetSeparatorIndex(string symbolicName)
        {
            // "#br:" is searched first; "#cs:" is used only when no "#br:" is present.
            int index = symbolicName.IndexOf(BR_SPEC_SEP);

            if (index != -1)
                return index;

            return symbolicName.IndexOf(CS_SPEC_SEP);
        }

        const string BR_SPEC_SEP = "#br:";
        const string CS_SPEC_SEP = "#cs:";
    }
}
