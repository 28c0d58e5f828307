/*
 * Lock rule helpers: match a file name against the repository's lock rule patterns, probe whether
 * a lock rule can be added by a dry run, and show an error message naming the repository.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

using Codice.Client.Common;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.Items.LockRules
{
    public static class CheckAddLockRule
    {
        public enum DryRunResult
        {
            Success,
            Failure
        }

        public static bool IsFileLockable(RepositorySpec repSpec, string serverPath)
        {
            string fileName = Path.GetFileName(serverPath);

            // Rules arrive as one text with one wildcard pattern per line; CR and LF both split,
            // and blank lines are dropped.
            foreach (string rule in Plastic.API.GetLockRule(repSpec).Rules.Split(
                new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Each rule is escaped, then * becomes any run and ? one character, anchored at
                // both ends; e.g. rule *.PNG matches texture.png because matching ignores case.
                // Only the file name is matched, never the directory part.
                string pattern = "^" + Regex.Escape(rule.Trim()).Replace("\\*", ".*").Replace("\\?", ".") + "$";

                if (Regex.IsMatch(fileName, pattern, RegexOptions.IgnoreCase))
                    return true;
            }

            return false;
        }

        public static DryRunResult TryExecuteDryRun(RepositorySpec repSpec)
        {
            try
            {
                // The call with an empty rule and true is the probe; any exception it throws
                // yields Failure instead of propagating.
                Plastic.API.AddLockRule(repSpec, string.Empty, true);
                return DryRunResult.Success;
            }
            catch (Exception)
            {
                return DryRunResult.Failure;
            }
        }

        public static void ShowError(
            DryRunResult dryRunResult, RepositorySpec repSpec, GuiMessage.IGuiMessage guiMessage)
        {
            guiMessage.ShowError(PlasticLocalization.GetString(
                PlasticLocalization.Name.CannotAddLockRule, repSpec.ToString()));
        }
    }
}
