/*
 * Holds the count and texts for the pending conflicts label in the Gluon incoming changes view.
 */
namespace PlasticGui.Gluon.WorkspaceWindow.Views.IncomingChanges
{
    public struct PendingConflictsLabelData
    {
        public readonly int PendingConflictsCount;
        public readonly string PendingConflictsOfTotalText;
        public readonly string PendingConflictsLabelText;
        public readonly bool HasPendingConflicts;

        public PendingConflictsLabelData(
            int pendingConflictsCount,
            string pendingConflictsOfTotalText,
            string pendingConflictsLabelText)
        {
            PendingConflictsCount = pendingConflictsCount;
            PendingConflictsOfTotalText = pendingConflictsOfTotalText;
            PendingConflictsLabelText = pendingConflictsLabelText;
            // This flag is derived from the count alone: 0 gives false and 3 gives true, and a
            // negative count also gives false.
            HasPendingConflicts = pendingConflictsCount > 0;
        }
    }
}
