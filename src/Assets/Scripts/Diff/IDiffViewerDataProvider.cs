/*
 * Declares how diff viewers get their data. Five GetDiffViewerInfo overloads build DiffViewerData
 * from a change, from a mount and a difference, from an entry, from a DiffInfo or from two history
 * revisions.
 */
using System.Collections.Generic;

using Codice.Client.BaseCommands;
using Codice.Client.Commands;
using Codice.CM.Client.Differences.Graphic;
using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.CM.Common.Mount;

namespace PlasticGui.Diff
{
    public interface IDiffViewerDataProvider
    {
        DiffViewerData GetDiffViewerInfo(
            ChangeInfo changeInfo, ChangeInfo changedForMoved);

        DiffViewerData GetDiffViewerInfo(MountPoint mount, Difference diff);

        DiffViewerData GetDiffViewerInfo(
            DiffViewEntry entry, bool bIsMovedChanged);

        DiffViewerData GetDiffViewerInfo(DiffInfo diffInfo);

        DiffViewerData GetDiffViewerInfo(
            HistoryRevision leftRevision,
            HistoryRevision rightRevision,
            RepositorySpec repSpec,
            string cmPath,
            long itemId);

        /// <summary>
        /// Takes the same mount and difference pair as the second overload but returns a
        /// DiffViewEntry, the type that the third overload accepts.
        /// </summary>
        DiffViewEntry GetCachedDiffViewEntry(MountPoint mount, Difference diff);

        void Clear();

        void SetClientDiffs(List<ClientDiff> diffs);
    }
}
