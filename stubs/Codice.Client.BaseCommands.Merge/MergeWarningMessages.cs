// Stand-in for MergeWarningMessages of the client core (Codice.Client.BaseCommands.Merge): the warnings about changes
// a merge discarded.
using Codice.CM.Common.Merge;

namespace Codice.Client.BaseCommands.Merge
{
    /// <summary>
    /// Each getter formats an English message from the difference's path (both paths for a move,
    /// the source delete's for delete-delete) into a warning whose Severity is "Warning".
    /// </summary>
    public static class MergeWarningMessages
    {
        public static MergeWarningMessage GetDiscardedChangedWarningMessage(DiffChanged diff)
        {
            return Warning("The change of {0} was discarded.", diff.Path);
        }

        public static MergeWarningMessage GetDiscardedMovedWarningMessage(DiffMoved diff)
        {
            return Warning("The move of {0} to {1} was discarded.", diff.SrcPath, diff.DstPath);
        }

        public static MergeWarningMessage GetDiscardedDeleteWarningMessage(DiffChanged diff)
        {
            return Warning("The delete of {0} was discarded.", diff.Path);
        }

        public static MergeWarningMessage GetDiscardedAddWarningMessage(DiffChanged diff)
        {
            return Warning("The add of {0} was discarded.", diff.Path);
        }

        public static MergeWarningMessage GetDeleteDeleteWarningMessage(DeleteDeleteWarning warning)
        {
            return Warning("{0} was deleted by both contributors.", warning.SrcDelete.Path);
        }

        public static MergeWarningMessage GetDiscardedFSProtectionWarningMessage(DiffChanged diff)
        {
            return Warning("The permissions change of {0} was discarded.", diff.Path);
        }

        public static MergeWarningMessage GetPathInConflictWarningMessage(PathInConflictWarning warning)
        {
            return Warning("The change of {0} was discarded: its path is in a conflict.", warning.Diff.Path);
        }

        static MergeWarningMessage Warning(string format, params object[] args)
        {
            MergeWarningMessage result = new MergeWarningMessage();
            result.Severity = "Warning";
            result.Message = string.Format(format, args);
            return result;
        }
    }
}
