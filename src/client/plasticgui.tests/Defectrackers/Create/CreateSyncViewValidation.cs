/*
 * Validates the data for creating a sync view in two passes. ValidateInput checks the form locally
 * and reports one error per field, so all problems show at once. AsyncValidate then runs server
 * checks through a modal thread waiter: first the sync view name, then the source repository, then
 * the destination repository, stopping at the first failure. Its work, done and update delegates
 * share the captured errorMessage and currentProgressStep. The dialog closes only when no check
 * failed and no exception was thrown.
 */
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using PlasticGui.Configuration.CloudEdition;

namespace PlasticGui.CreateSyncViewDialog
{
    public static class CreateSyncViewValidation
    {
        /// <summary>
        /// All three checks run even after one fails; IsOk starts true and any failure clears it.
        /// For example, an empty name plus a bad destination leaves IsOk false, with both of those
        /// error fields set and the source field holding whatever its check wrote.
        /// </summary>
        public static CreateSyncViewValidationResult ValidateInput(
            SyncViewCreationData creationData,
            CreateSyncViewRepositoryOperations repositoryOperations)
        {
            CreateSyncViewValidationResult result = new CreateSyncViewValidationResult();
            result.IsOk = true;

            if (string.IsNullOrEmpty(creationData.SyncViewName))
            {
                result.SyncViewNameValidationError = PlasticLocalization.GetString(PlasticLocalization.Name.NewSyncViewEnterSyncViewName);
                result.IsOk = false;
            }

            // The repository check writes its message straight into the result's error field
            // through the out argument.
            if (!repositoryOperations.CheckRepositoryName(
                creationData.SourceRepSpec, out result.SourceRepositoryNameValidationError))
            {
                result.IsOk = false;
            }

            if (!repositoryOperations.CheckRepositoryName(
                creationData.DestinationRepSpec, out result.DestinationRepositoryNameValidationError))
            {
                result.IsOk = false;
            }

            return result;
        }

        public static void AsyncValidate(
            SyncViewCreationData creationData,
            IPlasticDialogCloser dialog,
            IProgressControls progress)
        {
            // Both locals are captured by the delegates below: the work delegate writes them, the
            // update delegate shows the step and the done delegate reads the error.
            string currentProgressStep = string.Empty;
            string errorMessage = null;

            currentProgressStep = PlasticLocalization.GetString(PlasticLocalization.Name.CheckingSyncViewNameAvailable);
            progress.ShowProgress(currentProgressStep);

            IThreadWaiter waiter = ThreadWaiter.GetModalWaiter();

            waiter.Execute(
                // Work
                delegate
                {
                    // An early return leaves errorMessage set, so the done delegate shows it and
                    // keeps the dialog open.
                    if (!ValidateSyncViewName(creationData.SyncViewName, out errorMessage))
                        return;

                    currentProgressStep = PlasticLocalization.GetString(
                        PlasticLocalization.Name.NewSyncViewCheckingSourceRepositoryExists);

                    SpecGenerator specGenerator = new SpecGenerator();

                    Codice.CM.Common.IUnityOrgResolver resolver =
                        CmConnection.Get().UnityOrgResolver;

                    // Both specs are generated before either one is checked; a null spec is
                    // reported by the matching Validate method.
                    Codice.CM.Common.RepositorySpec sourceRepSpec =
                        specGenerator.GenRepositorySpec(false,
                            creationData.SourceRepSpec, resolver);

                    Codice.CM.Common.RepositorySpec destinationRepSpec =
                        specGenerator.GenRepositorySpec(false,
                            creationData.DestinationRepSpec, resolver);

                    if (!ValidateSourceRepository(specGenerator, sourceRepSpec, out errorMessage))
                        return;

                    currentProgressStep = PlasticLocalization.GetString(
                        PlasticLocalization.Name.NewSyncViewCheckingDestinationRepositoryExists);

                    if (!ValidateDestinationRepository(specGenerator, destinationRepSpec, out errorMessage))
                        return;
                },
                // Done
                delegate
                {
                    progress.HideProgress();

                    // An exception from the work delegate takes precedence over any error message.
                    if (waiter.Exception != null)
                    {
                        progress.ShowError(waiter.Exception.Message);
                        return;
                    }

                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        progress.ShowError(errorMessage);
                        return;
                    }

                    dialog.CloseDialog();
                },
                // Update
                delegate
                {
                    progress.ShowProgress(currentProgressStep);
                });
        }

        /// <summary>
        /// CheckSyncViewExists reports through its out parameter. Any non-empty message counts as a
        /// failure and is wrapped by CreateSyncViewError before it is returned.
        /// </summary>
        static bool ValidateSyncViewName(string syncViewName, out string errorMessage)
        {
            InputValidator.CheckSyncViewExists(syncViewName, out errorMessage);

            if (!string.IsNullOrEmpty(errorMessage))
            {
                errorMessage = CloudProjectActions.CreateSyncViewError(errorMessage);
                return false;
            }

            return true;
        }

        /// <summary>
        /// A null spec gives the invalid-spec message with an empty argument. Otherwise the server
        /// is asked whether the repository exists, and a missing one is named in the message.
        /// </summary>
        static bool ValidateSourceRepository(
            SpecGenerator specGenerator,
            Codice.CM.Common.RepositorySpec sourceRepSpec,
            out string errorMessage)
        {
            errorMessage = null;

            if (sourceRepSpec == null)
            {
                errorMessage = string.Format(
                    PlasticLocalization.GetString(PlasticLocalization.Name.NewSyncViewInvalidRepositorySpec),
                    string.Empty);

                return false;
            }

            if (!Plastic.API.CheckRepositoryExists(sourceRepSpec.Server, sourceRepSpec.Name))
            {
                errorMessage = string.Format(
                    PlasticLocalization.GetString(PlasticLocalization.Name.NewSyncViewSourceRepositoryNotExist),
                    sourceRepSpec.ToString());

                return false;
            }

            return true;
        }

        /// <summary>
        /// Mirrors the source check, using the destination-specific message when the repository is
        /// missing.
        /// </summary>
        static bool ValidateDestinationRepository(
            SpecGenerator specGenerator,
            Codice.CM.Common.RepositorySpec destinationRepSpec,
            out string errorMessage)
        {
            errorMessage = null;

            if (destinationRepSpec == null)
            {
                errorMessage = string.Format(
                    PlasticLocalization.GetString(PlasticLocalization.Name.NewSyncViewInvalidRepositorySpec),
                    string.Empty);

                return false;
            }

            if (!Plastic.API.CheckRepositoryExists(
                    destinationRepSpec.Server, destinationRepSpec.Name))
            {
                errorMessage = string.Format(
                    PlasticLocalization.GetString(PlasticLocalization.Name.NewSyncViewDestinationRepositoryNotExist),
                    destinationRepSpec.ToString());

                return false;
            }

            return true;
        }
    }
}
