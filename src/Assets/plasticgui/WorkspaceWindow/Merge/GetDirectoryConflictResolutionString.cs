/*
 * Gives the localized label for the resolution chosen for a directory conflict, looked up in a
 * dictionary keyed by conflict.
 */
using System.Collections.Generic;

using Codice.CM.Common.Merge;

using Codice.Client.BaseCommands.Merge;

using Codice;

namespace PlasticGui.WorkspaceWindow.Merge
{
    public static class GetDirectoryConflictResolutionString
    {
        public static string Get(
            DirectoryConflict conflict,
            Dictionary<DirectoryConflict, DirectoryConflictResolveActions> conflictsResolution)
        {
            DirectoryConflictResolveActions action;

            // An unresolved conflict yields an empty string. Matching uses the dictionary's own
            // key comparer, and a null dictionary throws.
            if (!conflictsResolution.TryGetValue(
                conflict, out action))
                return string.Empty;

            switch(action)
            {
                case DirectoryConflictResolveActions.KeepDstChanges:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.KeepDstChanges);

                case DirectoryConflictResolveActions.KeepSrcChanges:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.KeepSrcChanges);

                case DirectoryConflictResolveActions.RenameOnDst:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.RenameOnDst);
            }

            // Any action other than the three handled above also yields an empty label.
            return string.Empty;
        }
    }
}
