/*
 * Returns true on the first added-category change whose path ends in .private plus digits; changes
 * outside that category are skipped, and an empty change list yields false.
 */
using System.Text.RegularExpressions;

using Codice.CM.Common;
using Codice.Client.BaseCommands;

namespace PlasticGui.Help.Conditions
{
    public static class HasRenamedPrivateItemsCondition
    {
        public static bool Evaluate(WorkspaceStatusResult workspaceStatus)
        {
            foreach (ChangeInfo changeInfo in workspaceStatus.Changes)
            {
                if (!ChangeTypesClassifier.IsInAddedCategory(changeInfo.ChangeTypes))
                    continue;

                if (mRenamedPrivateItemPattern.IsMatch(changeInfo.Path))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Anchored at the end, so 'a.private.12' matches but 'a.private.12.meta' does not.
        /// </summary>
        static readonly Regex mRenamedPrivateItemPattern =
            new Regex(@"\.private\.[0-9]+$", RegexOptions.Compiled);
    }
}
