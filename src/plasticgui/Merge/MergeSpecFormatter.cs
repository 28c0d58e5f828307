/*
 * Pulls the part of a symbolic name that follows a branch or changeset separator.
 */
using System;

namespace MergetoolGui.Merge
{
    public static class MergeSpecFormatter
    {
        public static string GetContributorSpec(string symbolicName)
        {
            int separatorIndex = GetSeparatorIndex(symbolicName);

            if (separatorIndex == -1)
                return symbolicName;

            separatorIndex++;
            return symbolicName.Substring(
                    separatorIndex, symbolicName.Length - separatorIndex);
        }

        internal static int GetSeparatorIndex(string symbolicName)
        {
            // Separators are checked in a fixed order, "#cs:", then "#br:", then "@cs:", and the
            // first kind found wins even if another kind appears earlier in the name.
            int separatorIndex = symbolicName.IndexOf(CS_SPEC_SEP2);
            if (separatorIndex != -1)
                return separatorIndex;

            separatorIndex = symbolicName.IndexOf(BR_SPEC_SEP);
            if (separatorIndex != -1)
                return separatorIndex;

            return symbolicName.IndexOf(CS_SPEC_SEP1);
        }

        const string BR_SPEC_SEP = "#br:";
        const string CS_SPEC_SEP1 = "@cs:";
        const string CS_SPEC_SEP2 = "#cs:";
    }
}
