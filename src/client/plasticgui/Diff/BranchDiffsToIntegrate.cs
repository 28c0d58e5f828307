/*
 * Decides whether a branch has anything to bring over from its parent and, if so, loads those
 * differences on a background thread. CalculateData resolves the repository, compares the branch's
 * parent changeset id with the common ancestor id, and packs the ancestor into a Data object.
 * CalculateDifferences takes that object and fetches the differences from the ancestor without
 * merge tracking. It reports progress and results through the supplied controls and callbacks.
 */
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.Client.Commands;
using Codice.Client.Common;
using Codice.Client.Common.EventTracking;
using Codice.Client.Common.Threading;

namespace PlasticGui.Diff
{
    public static class BranchDiffsToIntegrate
    {
        /// <summary>
        /// Returns null in two cases: no common ancestor is found, or the ancestor equals the
        /// branch's parent changeset. Example: parent 12 and ancestor 12 give null, while parent 12
        /// and ancestor 20 give a Data holding 20.
        /// </summary>
        public static Data CalculateData(RepositorySpec repSpec, BranchInfo brInfo)
        {
            RepositoryInfo repInfo = Plastic.API.GetRepositoryInfo(repSpec);
            long childLastIntegratedFrom =
                Plastic.API.GetParentChangesetIdForBranch(repInfo, brInfo);

            long commonAncestor;
            if (!Plastic.API.GetParentBranchCommonAncestorId(
                    repInfo,
                    brInfo,
                    Plastic.API.GetItemHandler(repInfo.Server),
                    Plastic.API.GetBranchHandler(repInfo.Server),
                    out commonAncestor))
                return null;

            if (childLastIntegratedFrom == commonAncestor)
                return null;

            return new Data(commonAncestor, repSpec, brInfo);
        }

        public static void CalculateDifferences(
            Data data,
            IProgressControls progressControls,
            string featureName,
            Action<List<ClientDiff>> successOperationDelegate,
            Action finishedUpdatingDelegate)
        {
            // Feature use is recorded before any work starts, so it is tracked even if the later
            // fetch fails.
            TrackFeatureUseEvent.For(
                data.RepSpec,
                featureName);

            progressControls.ShowProgress(PlasticLocalization.GetString(
                PlasticLocalization.Name.Loading));

            // The background delegate writes this list, and only the after-operation delegate
            // reads it, once the background work has finished.
            List<ClientDiff> diffsToIntegrate = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    diffsToIntegrate = Plastic.API.GetBranchDifferencesWithoutMergeTracking(
                        data.RepSpec, data.BrInfo, data.CommonAncestorId);
                },
                /*afterOperationDelegate*/ delegate
                {
                    // The finished callback and the hiding of progress both run first, whether or
                    // not the fetch failed.
                    if (finishedUpdatingDelegate != null)
                        finishedUpdatingDelegate();

                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                        ExceptionsHandler.DisplayException(waiter.Exception);

                    // This callback still runs after a failure, and then the list it receives is
                    // null because the assignment never completed.
                    if (successOperationDelegate != null)
                        successOperationDelegate(diffsToIntegrate);
                });
        }

        /// <summary>
        /// Carries the repository, branch and common ancestor id from CalculateData to
        /// CalculateDifferences; only this assembly can create one.
        /// </summary>
        public class Data
        {
            internal readonly long CommonAncestorId;
            internal readonly RepositorySpec RepSpec;
            internal readonly BranchInfo BrInfo;

            internal Data(
                long commonAncestorId,
                RepositorySpec repSpec,
                BranchInfo brInfo)
            {
                CommonAncestorId = commonAncestorId;
                RepSpec = repSpec;
                BrInfo = brInfo;
            }
        }
    }
}
