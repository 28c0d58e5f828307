/*
 * Validation helpers for the configuration dialogs. Each check reports at most one localized
 * message through ShowError and returns whether the input passed. IsValidInput chains the server,
 * user name and password checks and stops at the first failure, so only one message is shown per
 * call. The mode helpers classify which working modes need a password and which use a browser
 * sign-in.
 */
using Codice.CM.Common;
using Codice.Client.Common;

namespace PlasticGui.Configuration
{
    public static class ValidateServerAndCreds
    {
        public static bool ValidateServer(string server, System.Action<string> ShowError)
        {
            if (string.IsNullOrEmpty(server))
            {
                ShowError(PlasticLocalization.GetString(PlasticLocalization.Name.EnterServer));
                return false;
            }

            // A non-empty server whose format CmConnection does not accept gets the format message
            // instead of the empty-server one.
            if (!CmConnection.Get().IsValidServer(server))
            {
                ShowError(PlasticLocalization.GetString(PlasticLocalization.Name.EnterServerFormat));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same two-step check as ValidateServer, but with the proxy-specific messages.
        /// </summary>
        public static bool ValidateProxy(string proxy, System.Action<string> ShowError)
        {
            if (string.IsNullOrEmpty(proxy))
            {
                ShowError(PlasticLocalization.GetString(PlasticLocalization.Name.EnterProxy));
                return false;
            }

            if (!CmConnection.Get().IsValidServer(proxy))
            {
                ShowError(PlasticLocalization.GetString(PlasticLocalization.Name.EnterProxyFormat));
                return false;
            }

            return true;
        }

        public static bool IsValidInput(
            string server,
            string userName,
            SEIDWorkingMode workingMode,
            string password,
            System.Action<string> ShowError)
        {
            if (!ValidateServer(server, ShowError))
                return false;

            if (!ValidateUserName(workingMode, userName, ShowError))
                return false;

            if (!ValidatePassword(workingMode, password, ShowError))
                return false;

            return true;
        }

        public static bool ValidateUserName(
            SEIDWorkingMode workingMode,
            string userName,
            System.Action<string> ShowError)
        {
            // Any non-empty user name passes, whatever the mode. An empty one in SSO mode asks the
            // user to sign in with SSO rather than to type a name.
            if (!string.IsNullOrEmpty(userName))
                return true;

            if (workingMode == SEIDWorkingMode.SSOWorkingMode)
            {
                ShowError(PlasticLocalization.GetString(
                    PlasticLocalization.Name.SignInWithSSO));
                return false;
            }

            ShowError(PlasticLocalization.GetString(
                PlasticLocalization.Name.EnterUserName));
            return false;
        }

        public static bool ValidatePassword(
            SEIDWorkingMode workingMode,
            string password,
            System.Action<string> ShowError)
        {
            // Modes other than LDAP and user-password accept an empty password; for those two it
            // must be non-empty.
            if (!IsPasswordRequired(workingMode))
                return true;

            if (!string.IsNullOrEmpty(password))
                return true;

            ShowError(PlasticLocalization.GetString(
                    PlasticLocalization.Name.EnterPassword));
            return false;
        }

        /// <summary>
        /// SSO, OIDC and SAML are the browser-based modes; none of them requires a password.
        /// </summary>
        public static bool IsBrowserBased(SEIDWorkingMode workingMode)
        {
            return
                workingMode == SEIDWorkingMode.SSOWorkingMode ||
                workingMode == SEIDWorkingMode.OIDCWorkingMode ||
                workingMode == SEIDWorkingMode.SAMLWorkingMode;
        }

        public static bool IsPasswordRequired(SEIDWorkingMode workingMode)
        {
            return
                workingMode == SEIDWorkingMode.LDAPWorkingMode ||
                workingMode == SEIDWorkingMode.UPWorkingMode;
        }
    }
}
