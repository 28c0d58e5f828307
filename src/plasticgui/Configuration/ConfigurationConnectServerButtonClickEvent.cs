/*
 * Validates a server address, loads its working mode on a background thread, and reports the
 * connection result through the caller's callbacks. The callbacks that update password entries,
 * working mode and connected status run only when loading the mode succeeded.
 */
using System;

using Codice.CM.Common;
using Codice.Client.Common;
using Codice.Client.Common.Threading;

namespace PlasticGui.Configuration
{
    public static class ConfigurationConnectServerButtonClickEvent
    {
        public static void ClickInThreadWaiter(
            string server,
            Action HideValidation,
            Action<string> ShowError,
            Action<string> ShowProgress,
            Action HideProgress,
            Action<string> ShowNotification,
            Action DisableButtons,
            Action EnableButtons,
            Action<SEIDWorkingMode> UpdatePasswordEntries,
            Action<SEIDWorkingMode> NotifyWorkingMode,
            Action<bool> NotifyConnectedStatus)
        {
            HideValidation();

            if (!ValidateServerAndCreds.ValidateServer(server, ShowError))
                return;

            DisableButtons();

            ShowProgress(PlasticLocalization.GetString(
                PlasticLocalization.Name.Connecting));

            // The LDAP default is never published on failure, because the after-operation delegate
            // returns on an exception before any notify call.
            SEIDWorkingMode mode = SEIDWorkingMode.LDAPWorkingMode;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    mode = ServerWorkingMode.Load(server);
                },
                /*afterOperationDelegate*/ delegate
                {
                    EnableButtons();
                    HideProgress();

                    // The exception text goes through Localization.GetCorrectExceptionMessage
                    // before it is shown.
                    if (waiter.Exception != null)
                    {
                        ShowError(Localization.GetCorrectExceptionMessage(waiter.Exception.Message));
                        return;
                    }

                    ShowNotification(string.Format(PlasticLocalization.
                        GetString(PlasticLocalization.Name.Connected),
                        mode.GetWorkingMode()));

                    // The password entries are updated before the working mode and connected
                    // status are reported.
                    UpdatePasswordEntries(mode);
                    NotifyWorkingMode(mode);
                    NotifyConnectedStatus(true);
                });
        }
    }
}
