/*
 * Loads and saves a user's profile settings on a Plastic server through its web REST API, driving
 * a UI panel and progress controls. Refresh and Save follow one pattern. They show progress, then
 * on a background waiter find the server profile, reject unsupported auth modes, build an
 * authenticated REST client and call the API. The completion delegate then hides progress and
 * reports a recorded error message, a thrown exception or success. The REST client targets the
 * cloud region's web server when the server maps to one, and otherwise the on-premises web admin
 * address, with a bearer token derived from the stored credentials.
 */
using System;
using System.Collections.Generic;

using Codice.Client.Common;
using Codice.Client.Common.Connection;
using Codice.Client.Common.Threading;
using Codice.CM.Common;
using Codice.CM.Common.CloudRegion;
using PlasticGui.Api;
using PlasticGui.Profile;
using WebAdmin.WebApi.Controllers;
using WebAdmin.WebApi.Controllers.Config;
using WebAdmin.WebApi.Controllers.ConfigUi;
using WebAdmin.WebApi.Controllers.Template;

namespace PlasticGui.PreferencesWindow
{
    public
        static class UserProfilePanelOperations
    {
        /// <summary>
        /// Cloud servers are turned away up front, before any thread work, when cloud profiles are
        /// disabled in the client config.
        /// </summary>
        public static void Refresh(
            string server,
            IProgressControls progressControls,
            UserProfilePanelOperations.IUserProfilePanel userProfilePanel)
        {
            if (CmConnection.Get().IsCloud(server) &&
                !ClientConfig.Get().IsCloudProfilesEnabled())
            {
                userProfilePanel.Clear();

                progressControls.ShowError(
                    PlasticLocalization.GetString(
                        PlasticLocalization.Name.UserProfileCloudServer));

                return;
            }

            progressControls.ShowProgress(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.LoadingUserProfile));

            // Written by the background delegate and read by the completion delegate, which runs
            // after it. errorMessage holds expected failures, while unexpected ones surface
            // through waiter.Exception.
            List<object> uiTemplateEntries = null;
            string errorMessage = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();

            waiter.Execute(
                delegate
                {
                    ServerProfile profile = GetServerProfile(server);

                    if (profile == null)
                    {
                        errorMessage = PlasticLocalization.GetString(
                            PlasticLocalization.Name.UserProfileServerProfileNotFound,
                            server);
                        return;
                    }

                    if (!IsCompatibleServerAuthMode(profile.WorkingMode))
                    {
                        errorMessage = PlasticLocalization.GetString(
                            PlasticLocalization.Name.UserProfileWrongAuthMode);
                        return;
                    }

                    PlasticPipe.PlasticServer plasticServer =
                        CmConnection.Get().GetBuildPlasticServer().FromString(server);

                    // BuildRestAPI fills user from the profile's credentials; its Data is the user
                    // identifier passed to GetUserProfile.
                    SEID user;
                    PlasticRestApi api = BuildRestAPI(
                        server, plasticServer, profile, out user);

                    List<TemplateEntry> restTemplateEntries =
                        api.GetProfileTemplate(plasticServer.Organization);

                    List<ConfigEntry> restConfigEntries =
                        api.GetUserProfile(plasticServer.Organization, user.Data);

                    // Merges the organization's template with the user's current values into the
                    // UI entries handed to the panel.
                    uiTemplateEntries = ProfileUIBuilder.BuildProfileUI(
                        restTemplateEntries, restConfigEntries);

                },
                delegate
                {
                    progressControls.HideProgress();

                    // Expected errors are checked before waiter.Exception, and in both cases the
                    // panel is emptied so stale data is not left on screen.
                    if (errorMessage != null)
                    {
                        userProfilePanel.Clear();

                        progressControls.ShowError(errorMessage);
                        return;
                    }

                    if (waiter.Exception != null)
                    {
                        userProfilePanel.Clear();

                        progressControls.ShowError(GetUserProfileLoadErrorMessage(
                            server, waiter.Exception));
                        return;
                    }

                    userProfilePanel.Fill(uiTemplateEntries);
                });
        }

        /// <summary>
        /// Sends the panel's edited entries as a patch and closes the dialog on success. Unlike
        /// Refresh, there is no upfront cloud check here. A missing profile or wrong auth mode
        /// clears the panel, but a thrown exception leaves its contents in place, so the user keeps
        /// the unsaved edits.
        /// </summary>
        public static void Save(
            string server,
            List<object> uiResultEntries,
            IProgressControls progressControls,
            IUserProfilePanel userProfilePanel,
            IPlasticDialogCloser dialog)
        {
            progressControls.ShowProgress(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.SavingUserProfile));

            string errorMessage = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();

            waiter.Execute(
                delegate
                {
                    ServerProfile profile = GetServerProfile(server);

                    if (profile == null)
                    {
                        errorMessage = PlasticLocalization.GetString(
                            PlasticLocalization.Name.UserProfileServerProfileNotFound,
                            server);
                        return;
                    }

                    if (!IsCompatibleServerAuthMode(profile.WorkingMode))
                    {
                        errorMessage = PlasticLocalization.GetString(
                            PlasticLocalization.Name.UserProfileWrongAuthMode);
                        return;
                    }

                    PlasticPipe.PlasticServer plasticServer =
                        CmConnection.Get().GetBuildPlasticServer().FromString(server);

                    SEID user;
                    PlasticRestApi api = BuildRestAPI(
                        server, plasticServer, profile, out user);

                    List<ConfigEntry> restConfigEntries =
                        ConfigBuilder.BuildFromUIResult(uiResultEntries);

                    api.PatchUserProfile(
                        plasticServer.Organization, user.Data, restConfigEntries);

                },
                delegate
                {
                    progressControls.HideProgress();

                    if (errorMessage != null)
                    {
                        userProfilePanel.Clear();

                        progressControls.ShowError(errorMessage);
                        return;
                    }

                    if (waiter.Exception != null)
                    {
                        progressControls.ShowError(GetUserProfileSaveErrorMessage(
                            server, waiter.Exception));
                        return;
                    }

                    // Reached only on success; the dirty mark is cleared before the dialog closes.
                    userProfilePanel.ClearUserProfileDirty();
                    dialog.CloseDialog();
                });
        }

        /// <summary>
        /// Takes one of two paths. When the server URL resolves to a cloud organization region, the
        /// client points at that region's web server and authenticates with a token built directly
        /// from the stored user credentials. Otherwise the web admin port and protocol are looked
        /// up, and an exception is thrown if they cannot be found. The URL is then formed from the
        /// server host with that port, and GetBearerTokenForOnPremServer supplies the token.
        /// </summary>
        static PlasticRestApi BuildRestAPI(
            string serverUrl,
            PlasticPipe.PlasticServer plasticServer,
            ServerProfile profile,
            out SEID user)
        {
            CloudOrganizationRegion region;

            if (CmConnection.Get().TryGetCloudOrganizationRegion(
                    serverUrl, out region))
            {
                user = CmConnection.Get().GetRemoteCredsForProfile(profile).User;

                return new PlasticRestApi(
                    region.WebServer, GetBearerTokenFromSeid(user));
            }

            user = null;

            WebadminAddress webadminAddress =
                Plastic.API.GetServerWebPortAndProtocol(serverUrl);

            if (webadminAddress == null)
            {
                throw new Exception(PlasticLocalization.GetString(
                    PlasticLocalization.Name.CannotConnectToWebadmin));
            }

            Credentials creds = CmConnection.Get().GetRemoteCredsForProfile(profile);
            user = creds.User;

            string webServerUrl = BuildWebServerUrl(
                plasticServer.Host,
                webadminAddress.Port,
                webadminAddress.IsHttps);

            return new PlasticRestApi(
                webServerUrl,
                GetBearerTokenForOnPremServer(
                    webServerUrl, plasticServer.Organization,
                    creds, profile));
        }

        /// <summary>
        /// Only ADWorkingMode, UsersWorkingMode and Unassigned pass; any other mode makes Refresh
        /// and Save report the wrong-auth-mode message.
        /// </summary>
        static bool IsCompatibleServerAuthMode(SEIDWorkingMode serverWorkingMode)
        {
            switch(serverWorkingMode)
            {
                case SEIDWorkingMode.ADWorkingMode:
                case SEIDWorkingMode.UsersWorkingMode:
                case SEIDWorkingMode.Unassigned:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Prefers the profile registered for this server. Otherwise it falls back to the default
        /// profile, but only when that profile's Server matches case-insensitively, so "Host:8087"
        /// matches "host:8087". Returns null when neither applies, which callers turn into the
        /// not-found message.
        /// </summary>
        static ServerProfile GetServerProfile(string server)
        {
            ServerProfile serverProfile =
                CmConnection.Get().GetProfileManager().
                    GetProfileForServer(server);

            if (serverProfile != null)
                return serverProfile;

            serverProfile = ClientConfig.Get().GetDefaultProfile();

            if (serverProfile == null)
                return null;

            if (server.Equals(serverProfile.Server, StringComparison.InvariantCultureIgnoreCase))
                return serverProfile;

            return null;
        }

        /// <summary>
        /// Builds a URL in the format http(s)://hostname:port
        /// </summary>
        static string BuildWebServerUrl(string host, int port, bool isHttps)
        {
            return (isHttps ? "https" : "http") +
                "://" + host +
                ":" + port;
        }

        /// <summary>
        /// In UsersWorkingMode it logs in with the user name and the prefixed password to get an
        /// access token. In ADWorkingMode, when the stored password is not already an auth token,
        /// it logs in with the user name and cipher password parsed from the profile's security
        /// config. All other cases, including ADWorkingMode with a token password, fall back to the
        /// user:password form.
        /// </summary>
        static string GetBearerTokenForOnPremServer(
            string webServerUrl,
            string organization,
            Credentials credentials,
            ServerProfile profile)
        {
            if (credentials.Mode == SEIDWorkingMode.UsersWorkingMode)
            {
                return PlasticRestApi.Login.AccessToken(
                    webServerUrl,
                    organization,
                    new PlasticRestApi.Login.Data()
                    {
                        User = credentials.User.Data,
                        Password = "|SoC|" +
                            credentials.User.Password
                    });
            }

            if (credentials.Mode == SEIDWorkingMode.ADWorkingMode &&
                !AuthToken.IsToken(credentials.User.Password))
            {
                Codice.CM.SEIDInfo.LdapParameters ldapCosts =
                    Codice.CM.SEIDInfo.ConvertLdapParameter.
                        FromSecurityConfigString(profile.SecurityConfig);

                return PlasticRestApi.Login.AccessToken(
                    webServerUrl,
                    organization,
                    new PlasticRestApi.Login.Data()
                    {
                        User = ldapCosts.username,
                        Password = "|SoC|" +
                            ldapCosts.cipherPassword
                    });
            }

            return GetBearerTokenFromSeid(credentials.User);
        }

        /// <summary>
        /// Joins user data and password with a colon, so user "dev" with password "x" gives
        /// "dev:x".
        /// </summary>
        static string GetBearerTokenFromSeid(SEID user)
        {
            return user.Data + ":" + user.Password;
        }

        static string GetUserProfileLoadErrorMessage(string server, Exception ex)
        {
            return PlasticLocalization.GetString(PlasticLocalization.Name.UserProfileLoadError,
                server, GetExceptionMessage(ex));
        }

        static string GetUserProfileSaveErrorMessage(string server, Exception ex)
        {
            return PlasticLocalization.GetString(PlasticLocalization.Name.UserProfileSaveError,
                server, GetExceptionMessage(ex));
        }

        /// <summary>
        /// Exceptions that ConnectionChecker flags as an invalid client version get their message
        /// passed through the localization helper; all others are shown verbatim.
        /// </summary>
        static string GetExceptionMessage(Exception exception)
        {
            if (ConnectionChecker.IsInValidClientVersion(exception))
                return Codice.CM.Common.Localization.GetCorrectExceptionMessage(exception.Message);

            return exception.Message;
        }

        /// <summary>
        /// Fill receives the built template entries, Clear empties the panel on errors, and
        /// ClearUserProfileDirty is called after a successful save.
        /// </summary>
        public interface IUserProfilePanel
        {
            void Fill(List<object> uiTemplateEntries);
            void Clear();
            void ClearUserProfileDirty();
        }
    }
}
