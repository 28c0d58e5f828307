/*
 * Declares the actions a diff view can run on an entry: diffing branches or changesets, opening,
 * saving a revision, annotating and showing history.
 */
using Codice.CM.Common;

using Codice.Client.BaseCommands.Config;

namespace PlasticGui.Diff
{
    public interface IDiffActionsExecutor
    {
        void DiffSrcBranch(DiffViewEntry entry);
        void DiffSrcChangeset(DiffViewEntry entry);
        void DiffBranch(DiffViewEntry entry);
        void DiffChangeset(DiffViewEntry entry);
        void Open(DiffViewEntry entry);
        void OpenWith(DiffViewEntry entry);
        /// <summary>
        /// Takes the executable and its arguments explicitly, unlike Open and OpenWith.
        /// </summary>
        void OpenWithCustom(
            DiffViewEntry entry, string executable, string arguments);
        void SaveRevisionAs(DiffViewEntry entry);
        void Annotate(IGlobalConfig globalConfig, DiffViewEntry entry);
        void History(DiffViewEntry entry);
        void History2D(DiffViewEntry entry);
        /// <summary>
        /// These two take a cm path string rather than a DiffViewEntry.
        /// </summary>
        void FocusInItemsView(string cmPath);
        void CopyPathToClipboard(string cmPath);
    }
}
