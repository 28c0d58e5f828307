/*
 * Turns an annotated line's branch into display text: GetBranchName gives empty text for a null
 * line or a blank branch and otherwise shortens the name, while RemovePrefix strips a leading
 * "br:" only when present.
 */
using System;

using Codice.Client.Commands;

namespace PlasticGui.WorkspaceWindow.Annotate
{
    public static class AnnotateBranchName
    {
        public static string GetBranchName(AnnotatedLine line)
        {
            if (line == null)
                return string.Empty;

            string result = line.Branch;

            if (result == null || result == string.Empty)
            {
                return string.Empty;
            }

            return GetShorten.BranchNameFromString(result);
        }

        public static string RemovePrefix(string branch)
        {
            if (!branch.StartsWith(BRANCH_PREFIX))
                return branch;

            return branch.Substring(BRANCH_PREFIX.Length);
        }

        const string BRANCH_PREFIX = "br:";
    }
}
