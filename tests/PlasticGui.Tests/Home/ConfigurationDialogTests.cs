/*
 * Drives the client configuration dialog logic inside a HomeTestEnvironment. The steps are: load
 * the proposed server, connect to a server, check cloud credentials and save them, then load again
 * to see the saved values. The ThreadWaiter entry points take many callbacks. The tests pass no-op
 * lambdas for most of them and collect only errors, notifications, working modes and connection
 * state. The test class implements LoadConfiguration.INotify and stores the server and working
 * mode it is given.
 */
using System.Collections.Generic;
using System.IO;

using Codice.Client.Common;
using Codice.Client.Common.WebApi;
using Codice.CM.Common;
using Codice.Utils;
using PlasticGui.Configuration;
using PlasticGui.Configuration.TeamEdition;
using Xunit;

namespace PlasticGui.Tests.Home
{
    [Collection("PlasticAPI")]
    public class ConfigurationDialogTests : LoadConfiguration.INotify
    {
        [Fact]
        public void ServerIsProposedConnectedCheckedAndSavedToClientConf()
        {
            using (HomeTestEnvironment env = new HomeTestEnvironment())
            {
                File.WriteAllLines(UserConfigFolder.GetConfigFile("cloud.conf"),
                    new[] { "user alice@example.com secret acme@cloud" });
                ConfigurationDialogUserAssistant assistant = new ConfigurationDialogUserAssistant();

                // With no saved server, the load proposes the default local server in name working
                // mode.
                LoadConfiguration.LoadInThreadWaiter(this, assistant);
                Assert.Equal("localhost:8087", mServer);
                Assert.Equal(SEIDWorkingMode.NameWorkingMode, mWorkingMode);

                List<string> notifications = new List<string>();
                List<string> errors = new List<string>();
                SEIDWorkingMode connectedMode = SEIDWorkingMode.Unassigned;
                // Only the second working-mode callback is recorded, and connecting reports name
                // working mode through it.
                ConfigurationConnectServerButtonClickEvent.ClickInThreadWaiter(
                    mServer, () => { }, errors.Add, s => { }, () => { }, notifications.Add, () => { }, () => { },
                    mode => { }, mode => connectedMode = mode, connected => { });
                Assert.Equal(SEIDWorkingMode.NameWorkingMode, connectedMode);

                // The assistant learns about the cloud server before the credentials are checked
                // against it.
                assistant.OnServerChanged("acme@cloud");
                ConfigurationCheckCredentialsButtonClickEvent.ClickInThreadWaiter(
                    SEIDWorkingMode.LDAPWorkingMode, "alice@example.com", "secret", Edition.Cloud, assistant,
                    () => { }, errors.Add, s => { }, () => { }, notifications.Add, () => { }, () => { },
                    mode => connectedMode = mode, connected => { }, new PlasticWebRestApi());
                Assert.Empty(errors);
                Assert.Equal(SEIDWorkingMode.LDAPWorkingMode, connectedMode);
                // The second notification names the organization the user belongs to.
                Assert.Equal(PlasticLocalization.GetString(
                    PlasticLocalization.Name.OrganizationUserBelongsTo, "acme@cloud"), notifications[1]);

                ConfigurationActions.SaveClientConfig(
                    "acme@cloud", SEIDWorkingMode.LDAPWorkingMode, "alice@example.com", "secret");
                // Clearing mServer first shows that the second load sets it again from the saved
                // configuration.
                mServer = null;
                LoadConfiguration.LoadInThreadWaiter(this, assistant);
                Assert.Equal("acme@cloud", mServer);
                Assert.Equal(SEIDWorkingMode.LDAPWorkingMode, mWorkingMode);

                // The user and password are parsed back from the client config data.
                ParseClientConfigData.Data saved = ParseClientConfigData.FromData(
                    ClientConfig.Get().GetClientConfigData());
                Assert.Equal("alice@example.com", saved.User);
                Assert.Equal("secret", saved.Password);
            }
        }

        [Fact]
        public void WrongCredentialsAndBadServersAreRefused()
        {
            using (HomeTestEnvironment env = new HomeTestEnvironment())
            {
                File.WriteAllLines(UserConfigFolder.GetConfigFile("cloud.conf"),
                    new[] { "user alice@example.com secret acme@cloud" });
                ConfigurationDialogUserAssistant assistant = new ConfigurationDialogUserAssistant();
                assistant.OnServerChanged("acme@cloud");
                List<string> errors = new List<string>();
                bool connected = false;

                // Every step adds its error to the same list, so the expected order is:
                // organization not found, bad server format, then missing password.
                ConfigurationCheckCredentialsButtonClickEvent.ClickInThreadWaiter(
                    SEIDWorkingMode.LDAPWorkingMode, "alice@example.com", "wrong", Edition.Cloud, assistant,
                    () => { }, errors.Add, s => { }, () => { }, s => { }, () => { }, () => { },
                    mode => { }, c => connected = c, new PlasticWebRestApi());
                // A server text with no port is refused with the server format message.
                ConfigurationConnectServerButtonClickEvent.ClickInThreadWaiter(
                    "no port", () => { }, errors.Add, s => { }, () => { }, s => { }, () => { }, () => { },
                    mode => { }, mode => { }, c => connected = c);
                // Validation asks for a password when the user/password working mode is given an
                // empty one.
                ValidateServerAndCreds.IsValidInput(
                    "localhost:8087", "bob", SEIDWorkingMode.UPWorkingMode, string.Empty, errors.Add);

                Assert.False(connected);
                Assert.Equal(new[]
                {
                    PlasticLocalization.GetString(PlasticLocalization.Name.OrganizationNotFoundLine1, "alice@example.com"),
                    PlasticLocalization.GetString(PlasticLocalization.Name.EnterServerFormat),
                    PlasticLocalization.GetString(PlasticLocalization.Name.EnterPassword),
                }, errors);
            }
        }

        [Fact]
        public void CredentialsAndEncryptionDialogsNeedAUserAndAPassword()
        {
            // One Progress object fills both argument slots, so every validation error ends up in
            // its Errors list, and Closed shows whether a dialog closed.
            HomeTestEnvironment.Progress progress = new HomeTestEnvironment.Progress();

            // An empty user and then an empty password each add a message without closing.
            CredentialsDialogValidation.Validate(string.Empty, "pw", progress, progress);
            CredentialsDialogValidation.Validate("bob", string.Empty, progress, progress);
            // An encrypted empty key is refused too, and only the nonempty key closes the dialog.
            EncryptionConfigurationDialogValidation.AsyncValidation(
                new EncryptionConfigurationDialogData(CryptoServices.GetEncryptedPassword(string.Empty)),
                progress, progress);
            Assert.False(progress.Closed);

            EncryptionConfigurationDialogValidation.AsyncValidation(
                new EncryptionConfigurationDialogData(CryptoServices.GetEncryptedPassword("key")),
                progress, progress);
            Assert.True(progress.Closed);
            Assert.Equal(new[]
            {
                PlasticLocalization.GetString(PlasticLocalization.Name.ProvideUserName),
                PlasticLocalization.GetString(PlasticLocalization.Name.ProvidePassword),
                PlasticLocalization.GetString(PlasticLocalization.Name.ProvidePassword),
            }, progress.Errors);
        }

        string LoadConfiguration.INotify.GetServer()
        {
            return mServer;
        }

        void LoadConfiguration.INotify.SetServer(string server, SEIDWorkingMode workingMode, string cacheServer)
        {
            mServer = server;
            mWorkingMode = workingMode;
        }

        void LoadConfiguration.INotify.SetServerNotificationMessage(string message)
        {
        }

        string mServer;
        SEIDWorkingMode mWorkingMode;
    }
}
