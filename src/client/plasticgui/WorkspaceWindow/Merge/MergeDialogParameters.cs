/*
 * Holds what a merge dialog edits: kind flags, strategy, ancestor and options.
 * MergeSourceBuilder.BuildMergeDialogParameters creates it and SaveParameters writes the user's
 * choices back. MergeDialogValidation resolves a typed ancestor changeset on a modal worker
 * thread, storing it in AncestorSpec before the dialog may close.
 */
using Codice.Client.Common;
using Codice.CM.Common;
using Codice.CM.Common.Mount;
using Codice.Client.Commands;
using Codice.Client.Common.Threading;

namespace PlasticGui.WorkspaceWindow.Merge
{
    public class MergeDialogParameters
    {
        public bool IsRegularMerge()
        {
            // A merge is regular when it is not a cherry pick, subtractive or interval merge; only
            // regular merges let the user choose the strategy.
            return !CherryPicking && !Subtractive && !Interval;
        }

        /// <summary>
        /// Reports whether a new merge must be computed. If the tracking setting changed, or the
        /// strategy moved from manual to automatic, the answer is true. Automatic to automatic is
        /// false, and manual compares ancestors. The same reference or an equal csNumber gives
        /// false, and anything else gives true. For example, previous null and new cs:5 gives true,
        /// while previous cs:5 and a new spec for cs:5 gives false.
        /// </summary>
        public static bool AreParametersChanged(
            bool previousMergeTrackingValue,
            ChangesetSpec previousAncestor,
            bool bIsPrevManualStrategy,
            MergeDialogParameters newParameters)
        {
            if (newParameters.Options.IgnoreMergeTracking != previousMergeTrackingValue)
                return true;

            if (newParameters.Strategy != MergeStrategy.Manual && bIsPrevManualStrategy)
                return true;

            if (newParameters.Strategy != MergeStrategy.Manual)
                return false;

            if (newParameters.AncestorSpec == previousAncestor)
                return false;

            if (previousAncestor != null && newParameters.AncestorSpec != null &&
                previousAncestor.csNumber == newParameters.AncestorSpec.csNumber)
                return false;

            return true;
        }

        public ChangesetSpec AncestorSpec;
        public RepositorySpec RepositorySpec;
        public bool CherryPicking;
        public bool Subtractive;
        public bool Forced;
        public bool Interval;
        public MergeStrategy Strategy;

        public MergeDialogOptions Options;

        public void SaveParameters(
            bool mergeBoth, bool mergeFromDestination,
            bool mergeFromSource, bool ignoreMergeTracking,
            bool onlyOne, bool automaticAncestor)
        {
            // Without Options nothing is saved, including the strategy.
            if (Options == null)
                return;

            Options.SaveOptions(
                mergeBoth, mergeFromDestination, mergeFromSource,
                ignoreMergeTracking, onlyOne);

            SaveManualStrategy(automaticAncestor);
        }

        /// <summary>
        /// Applies only to regular merges. Automatic clears AncestorSpec so no stale manual
        /// ancestor remains; manual keeps whatever AncestorSpec holds, which AsyncValidation sets.
        /// </summary>
        void SaveManualStrategy(bool automaticAncestor)
        {
            if (!IsRegularMerge())
                return;

            if (automaticAncestor)
            {
                Strategy = MergeStrategy.Automatic;
                AncestorSpec = null;
            }
            else
            {
                Strategy = MergeStrategy.Manual;
            }
        }
    }

    public class MergeDialogValidation
    {
        /// <summary>
        /// The first delegate runs the lookup in the background; the second runs afterwards, hides
        /// the progress and either shows the error while keeping the dialog open, or closes it.
        /// AncestorSpec is written only if the lookup completes.
        /// </summary>
        public static void AsyncValidation(
                MergeDialogParameters parameters,
                string ancestor,
                IPlasticDialogCloser dialog,
                IProgressControls progressControls)
        {
            progressControls.ShowProgress(PlasticLocalization.GetString(
                PlasticLocalization.Name.Validating));

            IThreadWaiter waiter = ThreadWaiter.GetModalWaiter();
            waiter.Execute(
                delegate
                {
                    RepositoryInfo repInfo = Plastic.API.GetRepositoryInfo(
                        parameters.RepositorySpec);

                    parameters.AncestorSpec = GetManualAncestor(
                        ancestor, repInfo);
                },
                delegate
                {
                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        Codice.Client.Common.Threading.ExceptionsHandler.DisplayException(
                            waiter.Exception);
                        return;
                    }

                    dialog.CloseDialog();
                });
        }

        /// <summary>
        /// Parses the typed text into a changeset spec, then confirms that changeset exists in the
        /// repository; ExceptIncorrectSpec is called with the typed text when parsing yields null
        /// or no changeset is found.
        /// </summary>
        static ChangesetSpec GetManualAncestor(string ancestor, RepositoryInfo repInfo)
        {
            SpecGenerator specGenerator = new SpecGenerator();

            ChangesetSpec result = specGenerator.GenChangesetSpec(
                false,
                ancestor,
                CmConnection.Get().UnityOrgResolver);

            if (result == null)
            {
                specGenerator.ExceptIncorrectSpec(ancestor);
            }

            ChangesetInfo cs = Plastic.API.GetChangesetInfoFromId(repInfo, result.csNumber);

            if (cs == null)
            {
                specGenerator.ExceptIncorrectSpec(ancestor);
            }

            return result;
        }
    }
}
