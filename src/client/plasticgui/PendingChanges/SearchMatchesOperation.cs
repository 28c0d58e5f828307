/*
 * Swaps a pending change for a match the user picks and applies that match as a local change.
 * SearchMatches asks the view for a match to the selected item's path and stops if the user
 * cancels. Otherwise it finds dependency candidates for the match among all changes, filters them
 * against the original selection, and hands both lists to a new ApplyLocalChangesOperation. Every
 * constructor argument is stored only to be passed on to that operation. GetMatchDateModified is a
 * separate static helper that picks the timestamp to use when comparing match candidates.
 */
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.Client.BaseCommands;
using Codice.Client.BaseCommands.Merge;
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using PlasticGui.WorkspaceWindow.Merge;

namespace PlasticGui.WorkspaceWindow.PendingChanges
{
    public class SearchMatchesOperation
    {
        public SearchMatchesOperation(
            WorkspaceInfo wkInfo,
            IWorkspaceWindow window,
            IPendingChangesView view,
            IProgressControls progressControls,
            IPendingChangesUpdater pendingChangesUpdater,
            IIncomingChangesUpdater incomingChangesUpdater,
            IShelvedChangesUpdater shelvedChangesUpdater)
        {
            mWkInfo = wkInfo;
            mWindow = window;
            mView = view;
            mProgressControls = progressControls;
            mPendingChangesUpdater = pendingChangesUpdater;
            mIncomingChangesUpdater = incomingChangesUpdater;
            mShelvedChangesUpdater = shelvedChangesUpdater;
        }

        public void SearchMatches(
            ChangeInfo selected,
            List<ChangeInfo> allChanges,
            Action<List<ChangeInfo>> endOperationDelegate)
        {
            // The dialog is keyed on the originally selected item; the change actually applied is
            // the one the user picks in it.
            SearchMatchesData searchMatchesData = 
                mView.AskForMatches(selected.GetFullPath());

            if (!searchMatchesData.Result)
                return;

            // Only the chosen match goes into the selection, so dependency candidates are computed
            // around the match and not around `selected`.
            List<ChangeInfo> selectedChanges = new List<ChangeInfo>();
            selectedChanges.Add(searchMatchesData.SelectedChange);

            ApplyLocalChangesOperation applyLocalChanges = new ApplyLocalChangesOperation(
                mWkInfo,
                mWindow,
                mView,
                mProgressControls,
                mPendingChangesUpdater,
                mIncomingChangesUpdater,
                mShelvedChangesUpdater);

            List<ChangeInfo> dependenciesCandidates = ApplyChangesCandidateCalculator.
                GetDependenciesCandidates(selectedChanges, allChanges);

            // Filtering uses the original `selected`, not the match, because private items are
            // judged relative to the item being replaced.
            dependenciesCandidates = FilterCandidates(
                dependenciesCandidates, selected);

            applyLocalChanges.ApplyLocalChanges(selectedChanges, dependenciesCandidates,
                endOperationDelegate);
        }

        /// <summary>
        /// Keeps candidate order and capacity; an empty input yields an empty list.
        /// </summary>
        private List<ChangeInfo> FilterCandidates(
            List<ChangeInfo> candidates,
            ChangeInfo selected)
        {
            List<ChangeInfo> result = new List<ChangeInfo>(candidates.Count);

            foreach (ChangeInfo candidate in candidates)
            {
                if (!IsValidCandidate(candidate, selected))
                    continue;

                result.Add(candidate);
            }

            return result;
        }

        private bool IsValidCandidate(ChangeInfo candidate, ChangeInfo selected)
        {
            // Non-private candidates always pass; only private ones are checked against the
            // selection.
            if (!ChangeInfoType.IsPrivate(candidate))
                return true;
 
            // never turn private field as the selected one if it's the same
            if (candidate == selected)
                return false;

            // never turn a private item as dependency if it's the parent of the item to parent
            return !PathHelper.IsContainedOn(
                candidate.GetFullPath(), selected.GetFullPath());
        }

        /// <summary>
        /// When RevInfo is null, even a missing match falls back to LocalInfo.LastModifiedUtc. For
        /// a missing match with RevInfo, the workspace timestamp wins over the revision timestamp
        /// whenever WkLocalInfo exists.
        /// </summary>
        public static DateTime GetMatchDateModified(ChangeInfo match)
        {
            // A moved file which is missing, doesn't have the LastModifiedUtc field, so the comparisson in
            // PlasticTool.SearchMatches is wrong because we return always present.Value.LastModifiedUtc, whose value is 0001/01/0100:00:00
            // so we rectify this case returning RepInfo.UtcTimeStamp
            if (match.LocalInfo.IsMissing && match.RevInfo != null)
                return match.WkLocalInfo == null ? match.RevInfo.UtcTimeStamp : match.WkLocalInfo.UtcTimestamp;
            else
                return match.LocalInfo.LastModifiedUtc;
        }

        /// <summary>
        /// These fields are only forwarded to each new ApplyLocalChangesOperation; this class never
        /// calls them itself.
        /// </summary>
        WorkspaceInfo mWkInfo;
        IWorkspaceWindow mWindow;
        IPendingChangesView mView;
        IProgressControls mProgressControls;
        IPendingChangesUpdater mPendingChangesUpdater;
        IIncomingChangesUpdater mIncomingChangesUpdater;
        IShelvedChangesUpdater mShelvedChangesUpdater;
    }
}
