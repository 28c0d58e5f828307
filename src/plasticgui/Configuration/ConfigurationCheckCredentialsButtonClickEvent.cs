/*
 * Checks the server and credentials entered in the configuration dialog, then verifies them
 * against the server on a background thread and reports the outcome through the caller's UI
 * callbacks. For a non-cloud server the working mode is loaded from the server. For a cloud server
 * the organization server is looked up through the web API using the user and password, and the
 * assistant is told which server was found. Temporary credentials for resolving the cloud
 * organization are set around the check and cleared even if it throws. On success a temporary
 * profile is saved and a notification that depends on the edition is shown.
 */
using System;

using Codice.CM.Common;
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.Client.Common.WebApi;

using PlasticGui.Configuration.CloudEdition;

namespace PlasticGui.Configuration
{
    public static class ConfigurationCheckCredentialsButtonClickEvent
    {
        /// <summary>
        /// Callers must pass all callbacks non-null; they are invoked on the validation path and
        /// again in the after-operation delegate, which runs whether or not the background
        /// operation threw.
        /// </summary>
        public static void ClickInThreadWaiter(
            SEIDWorkingMode workingMode,
            string user,
            string password,
            Edition edition,
            TeamEdition.ConfigurationDialogUserAssistant userAssistant,
            Action HideValidation,
            Action<string> ShowError,
            Action<string> ShowProgress,
            Action HideProgress,
            Action<string> ShowNotification,
            Action DisableButtons,
            Action EnableButtons,
            Action<SEIDWorkingMode> NotifyWorkingMode,
            Action<bool> NotifyConnectedStatus,
            IPlasticWebRestApi restApi)
        {
            HideValidation();

            // On invalid input ShowError has already been called and the method returns before
            // buttons are disabled, so the dialog stays usable.
            if (!ValidateServerAndCreds.IsValidInput(
                    userAssistant.GetProposedServer(),
                    user,
                    workingMode,
                    password,
                    ShowError))
                return;

            // Buttons are disabled only once validation passes and are re-enabled first thing in
            // the after-operation delegate.
            DisableButtons();

            ShowProgress(PlasticLocalization.GetString(
                PlasticLocalization.Name.CheckingCredentials));

            // Server starts empty and WorkingMode starts as the dialog's mode; both are
            // overwritten on the background thread. Both delegates capture this same local
            // variable, so their changes to the struct are visible to the after-operation step.
            CredentialsData data = new CredentialsData(
                string.Empty, workingMode, user, password);

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    if (!Plastic.API.IsCloud(userAssistant.GetProposedServer()))
                    {
                        data.WorkingMode = ServerWorkingMode.Load(
                            userAssistant.GetProposedServer());

                        data.Server = userAssistant.GetProposedServer();
                    }
                    else
                    {
                        // A null result and an empty result are handled differently. Null throws,
                        // so its message reaches ShowError through waiter.Exception. Empty tells
                        // the assistant the server is empty and returns without checking
                        // credentials.
                        string retrievedServer = GetFirstCloudServer.
                            GetCloudServer(restApi, data.User, data.Password);

                        if (retrievedServer == null)
                        {
                            throw new Exception(PlasticLocalization.GetString(
                                PlasticLocalization.Name.CouldNotGetOrganizationNameFromCredentials));
                        }

                        if (string.IsNullOrEmpty(retrievedServer))
                        {
                            userAssistant.OnServerChanged(string.Empty);
                            return;
                        }

                        // Servers resolved from the cloud are always checked in LDAP working mode.
                        data.WorkingMode = SEIDWorkingMode.LDAPWorkingMode;
                        data.Server = retrievedServer;

                        userAssistant.OnServerChanged(data.Server);
                    }

                    // The finally block clears the organization-resolving credentials even when
                    // CheckCredentials throws.
                    try
                    {
                        Plastic.API.SetCredsToSolveCloudOrg(data.User, data.Password);
                        Plastic.API.CheckCredentials(data.Server, data.WorkingMode, data.User, data.Password);
                    }
                    finally
                    {
                        Plastic.API.CleanCredsToSolveCloudOrg();
                    }
                },
                /*afterOperationDelegate*/ delegate
                {
                    EnableButtons();
                    HideProgress();

                    // The working mode is reported before the exception check, so the caller
                    // learns it even when the check failed.
                    NotifyWorkingMode(data.WorkingMode);

                    if (waiter.Exception != null)
                    {
                        ShowError(waiter.Exception.Message);
                        return;
                    }

                    // When no exception occurred but the proposed server is empty in the Cloud
                    // edition, an organization-not-found message naming the user is shown instead
                    // of success.
                    if (edition == Edition.Cloud
                        && string.IsNullOrEmpty(userAssistant.GetProposedServer()))
                    {
                        ShowError(PlasticLocalization.GetString(
                            PlasticLocalization.Name.OrganizationNotFoundLine1,
                            data.User));
                        return;
                    }

                    NotifyConnectedStatus(true);

                    // The profile is built from the proposed server and the original user and
                    // password arguments, not from data.Server.
                    ServerProfile profile = TeamEdition.ConfigurationActions.BuildProfile(
                        userAssistant.GetProposedServer(),
                        data.WorkingMode,
                        user,
                        password);

                    if (profile != null)
                    {
                        CmConnection.Get().GetProfileManager().
                            SaveTemporaryProfile(profile);
                        CmConnection.Get().
                            RemoveCredentials(profile.Server);
                    }

                    if (edition == Edition.Cloud)
                    {
                        ShowNotification(
                            PlasticLocalization.GetString(
                            PlasticLocalization.Name.OrganizationUserBelongsTo,
                            userAssistant.GetProposedServer()));

                        return;
                    }

                    ShowNotification(
                        PlasticLocalization.GetString(
                        PlasticLocalization.Name.CredentialsOK));
                });
        }

        /// <summary>
        /// Declared as a struct but captured as a single closure variable, so both delegates share
        /// one instance rather than copies.
        /// </summary>
        struct CredentialsData
        {
            internal string Server;
            internal SEIDWorkingMode WorkingMode;

            internal readonly string User;
            internal readonly string Password;

            internal CredentialsData(
                string server,
                SEIDWorkingMode mode,
                string user,
                string password)
            {
                Server = server;
                WorkingMode = mode;
                User = user;
                Password = password;
            }
        }
    }
}
