/*
 * Turns MethodStatus flag sets into predicates and a localized description for the method history
 * view. GetStatusString checks the flags in a fixed order: a few states return a single message,
 * and the rest are joined into one sentence. Move distances and old and new names come from the
 * parent and revision method info.
 */
using System.Text;

using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.MethodHistory
{
    public static class GetMethodStatus
    {
        /// <summary>
        /// True only when every bit of toCompare is set, so Changed | Merged also passes a check
        /// for Changed alone.
        /// </summary>
        public static bool HasStatus(MethodStatus current, MethodStatus toCompare)
        {
            return (current & toCompare) == toCompare;
        }

        /// <summary>
        /// Any one of the three move-related bits is enough.
        /// </summary>
        public static bool IsMovedOrRenamed(MethodStatus current)
        {
            return (current & MOVED_FLAGS) != 0;
        }

        /// <summary>
        /// Merged is in the mask, so a status combining NotChanged with Merged also returns true.
        /// </summary>
        public static bool IsChanged(MethodStatus current)
        {
            return (current & CHANGED_FLAGS) != 0;
        }

        /// <summary>
        /// Exact equality, unlike HasStatus, so any extra flag such as Moved makes this false.
        /// </summary>
        public static bool IsUnchangedFromMerge(MethodStatus current)
        {
            return current == UNCHANGED_MERGE_FLAGS;
        }

        public static bool IsChangedFromMerge(MethodStatus current)
        {
            return current == CHANGED_MERGED_FLAGS;
        }

        /// <summary>
        /// NotFound, NotConnected, PendingToSolve and ChangedChanged each return a single message.
        /// Otherwise parts are added in the order not changed, added, deleted, changed, moved out
        /// of scope, moved, renamed, with the merge note last. ChangedChanged and Merged read
        /// RevisionMerge, which DeclarationDiffer sets these flags for only when a merge source
        /// exists.
        /// </summary>
        public static string GetStatusString(
            MethodHistoryRevision rev,
            MethodHistoryRevision parent)
        {
            if (HasStatus(rev.Status, MethodStatus.NotFound))
                return PlasticLocalization.GetString(PlasticLocalization.Name.ElementNotFound);

            if (HasStatus(rev.Status, MethodStatus.NotConnected))
                return PlasticLocalization.GetString(PlasticLocalization.Name.RevisionNotConnected);

            if (HasStatus(rev.Status, MethodStatus.PendingToSolve))
                return PlasticLocalization.GetString(PlasticLocalization.Name.Loading);

            if (HasStatus(rev.Status, MethodStatus.ChangedChanged))
            {
                return string.Format(
                    PlasticLocalization.GetString(PlasticLocalization.Name.ChangedMergeFromCs),
                    rev.RevisionMerge.Changeset);
            }

            StringBuilder status = new StringBuilder();

            if (HasStatus(rev.Status, MethodStatus.NotChanged))
                Append(status, PlasticLocalization.GetString(PlasticLocalization.Name.NotChanged));

            if (HasStatus(rev.Status, MethodStatus.Added))
                Append(status, PlasticLocalization.GetString(PlasticLocalization.Name.Added));

            if (HasStatus(rev.Status, MethodStatus.Deleted))
                Append(status, PlasticLocalization.GetString(PlasticLocalization.Name.Deleted));

            if (HasStatus(rev.Status, MethodStatus.Changed))
                Append(status, PlasticLocalization.GetString(PlasticLocalization.Name.Changed));

            if (HasStatus(rev.Status, MethodStatus.MovedOutOfScope))
                ProcessMovedScope(status, rev, parent);

            if (HasStatus(rev.Status, MethodStatus.Moved))
                ProcessMoved(status, rev, parent);

            if (HasStatus(rev.Status, MethodStatus.Renamed))
                ProcessRenamed(status, rev, parent);

            // The merge note is appended directly rather than through Append, so it follows the
            // previous part without the And joiner.
            if (HasStatus(rev.Status, MethodStatus.Merged))
                status.Append(string.Format(
                    PlasticLocalization.GetString(PlasticLocalization.Name.MergeFromCs),
                    rev.RevisionMerge.Changeset));

            return status.ToString();
        }

        static void ProcessMovedScope(
            StringBuilder builder, MethodHistoryRevision rev, MethodHistoryRevision parent)
        {
            Append(
                builder,
                PlasticLocalization.GetString(PlasticLocalization.Name.MovedOutScope),
                parent.Method.Name,
                rev.Method.Name);
        }

        static void ProcessRenamed(
            StringBuilder builder, MethodHistoryRevision rev, MethodHistoryRevision parent)
        {
            Append(
                builder,
                PlasticLocalization.GetString(PlasticLocalization.Name.Renamed),
                parent.Method.Identifier,
                rev.Method.Identifier);
        }

        /// <summary>
        /// The distance is the parent position minus the revision position. Parent 5 and revision 2
        /// give 3, reported as moved up by 3. Parent 2 and revision 5 give -3, reported as moved
        /// down by 3.
        /// </summary>
        static void ProcessMoved(
            StringBuilder builder, MethodHistoryRevision rev, MethodHistoryRevision parent)
        {
            long movedDistance = parent.Method.Position - rev.Method.Position;

            if (movedDistance < 0L)
            {
                Append(
                    builder,
                    PlasticLocalization.GetString(PlasticLocalization.Name.MovedDownPosition),
                    movedDistance*-1L);

                return;
            }

            Append(
                builder,
                PlasticLocalization.GetString(PlasticLocalization.Name.MovedUpPosition),
                movedDistance);
        }

        static void Append(StringBuilder builder, string format, params object[] args)
        {
            Append(builder, string.Format(format, args));
        }

        /// <summary>
        /// The first part is written as is. Each later part becomes the argument of the localized
        /// And template, which supplies the joining text.
        /// </summary>
        static void Append(StringBuilder builder, string result)
        {
            if (builder.Length == 0)
            {
                builder.Append(result);
                return;
            }

            builder.AppendFormat(
                PlasticLocalization.GetString(PlasticLocalization.Name.And),
                result);
        }

        const MethodStatus MOVED_FLAGS =
            MethodStatus.Moved |
            MethodStatus.MovedOutOfScope |
            MethodStatus.Renamed;

        /// <summary>
        /// Every flag that marks some difference, Merged included. NotChanged and lookup states
        /// such as NotFound are left out.
        /// </summary>
        const MethodStatus CHANGED_FLAGS =
            MethodStatus.Changed |
            MethodStatus.Moved |
            MethodStatus.MovedOutOfScope |
            MethodStatus.Renamed |
            MethodStatus.Added |
            MethodStatus.Deleted |
            MethodStatus.Merged;

        const MethodStatus UNCHANGED_MERGE_FLAGS =
            MethodStatus.NotChanged | MethodStatus.Merged;

        const MethodStatus CHANGED_MERGED_FLAGS =
            MethodStatus.Changed | MethodStatus.Merged;
    }
}
