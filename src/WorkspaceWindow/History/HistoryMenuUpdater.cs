/*
 * Turns a history-list selection into flags, then turns those flags into the menu operations to
 * offer. Callers build a SelectedHistoryGroupInfo with BuildFromSelection and pass it to
 * GetAvailableMenuOperations. The two share no other state. A single moved or deleted entry offers
 * only a changeset diff. One or two regular revisions unlock more operations.
 */
using Codice.CM.Common;
using System.Collections.Generic;
using System.Linq;

namespace PlasticGui.WorkspaceWindow.History
{
    public class SelectedHistoryGroupInfo
    {
        public int SelectedRevisionsCount;
        public bool IsHistoryRevisionSelection;
        public bool IsLoadedHistoryRevisionSelection;
        public bool IsMovedOrDeletedSelection;
        public bool IsDirectory;

        public static SelectedHistoryGroupInfo BuildFromSelection(
            List<RepObjectInfo> selectedRevisions,
            List<HistoryRevision> selectedHistoryRevisions,
            long loadedRevisionId,
            bool isDirectory)
        {
            // True only when the selection is non-empty, both lists have the same count, and no
            // history revision has partial availability.
            bool isHistoryRevisionSelection =
                selectedRevisions.Count > 0 &&
                selectedHistoryRevisions.Count == selectedRevisions.Count &&
                selectedHistoryRevisions.All(r => r.DataStatus != HistoryRevision.DataAvailability.AVAILABLE_AS_PARTIAL_UP);

            // Reaching the index needs Count == 1 and isHistoryRevisionSelection, so
            // selectedHistoryRevisions holds exactly one item and [0] exists.
            bool isLoadedHistoryRevisionSelection =
                selectedRevisions.Count == 1 &&
                isHistoryRevisionSelection &&
                loadedRevisionId == selectedHistoryRevisions[0].Id;

            // The Count check is needed because All returns true on an empty list, which would
            // mark an empty selection as moved or deleted.
            bool isMovedOrDeletedRealizationSelection = selectedRevisions.Count > 0
                && selectedRevisions.All(r => r is MoveRealizationInfo || r is RemovedRealizationInfo);

            return new SelectedHistoryGroupInfo()
            {
                SelectedRevisionsCount = selectedRevisions.Count,
                IsHistoryRevisionSelection = isHistoryRevisionSelection,
                IsLoadedHistoryRevisionSelection = isLoadedHistoryRevisionSelection,
                IsMovedOrDeletedSelection = isMovedOrDeletedRealizationSelection,
                IsDirectory = isDirectory
            };
        }
    }

    public static class HistoryMenuUpdater
    {
        public static HistoryMenuOperations GetAvailableMenuOperations(
            SelectedHistoryGroupInfo info)
        {
            // A lone moved or deleted entry returns here with only DiffChangeset, before the
            // history-revision rules below are applied.
            if (info.IsMovedOrDeletedSelection && info.SelectedRevisionsCount == 1)
                return HistoryMenuOperations.DiffChangeset;

            // Without a history-revision selection nothing is offered. A selection of three or
            // more revisions passes this check but matches none of the counts below, so it also
            // ends as None.
            if (!info.IsHistoryRevisionSelection || info.SelectedRevisionsCount == 0)
                return HistoryMenuOperations.None;

            HistoryMenuOperations operations = HistoryMenuOperations.None;

            // For one selected file revision that is not the loaded one, the result is SaveAs |
            // DiffWithPrevious | DiffChangeset | RevertTo. For a directory, SaveAs is left out.
            if (info.IsHistoryRevisionSelection && info.SelectedRevisionsCount == 1)
            {
                if (!info.IsDirectory)
                    operations |= HistoryMenuOperations.SaveAs;

                operations |= HistoryMenuOperations.DiffWithPrevious;
            }

            if (info.IsHistoryRevisionSelection && info.SelectedRevisionsCount == 2)
                operations |= HistoryMenuOperations.DiffSelected;

            if (info.SelectedRevisionsCount == 1)
                operations |= HistoryMenuOperations.DiffChangeset;

            if (info.IsHistoryRevisionSelection &&
                info.SelectedRevisionsCount == 1 &&
                !info.IsLoadedHistoryRevisionSelection)
            {
                // RevertTo is withheld when the single selected revision is the one already
                // loaded, matched by Id in BuildFromSelection.
                operations |= HistoryMenuOperations.RevertTo;
            }

            return operations;
        }
    }
}
