/*
 * Checks the cloud edition setup and welcome steps against cloud settings that each test writes.
 * The steps cover saving credentials, picking the first cloud server, listing datacenters,
 * validating organization names, recovering an organization by email and opening the welcome page.
 * The test class implements each step's notify interface. Success and error callbacks append short
 * tagged lines to one notifications list, so a single ordered assertion covers every step. A local
 * HttpListener, whose address is written into the settings, catches the welcome page request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

using Codice.Client.Common;
using Codice.Client.Common.WebApi;
using Codice.Client.Common.WebApi.Responses;
using Codice.CM.Common;
using Codice.Utils;
using PlasticGui.Configuration.CloudEdition;
using PlasticGui.Configuration.CloudEdition.Welcome;
using Xunit;

namespace PlasticGui.Tests.Home
{
    [Collection("PlasticAPI")]
    public class CloudEditionTests : GetFirstCloudServer.IPanel, GetDatacenters.INotify,
        IsValidOrganization.INotify, RecoverOrganizationFromEmail.INotify
    {
        [Fact]
        public void CloudCredentialsAreSavedAndTheirFirstOrganizationBecomesTheCloudServer()
        {
            using (HomeTestEnvironment env = new HomeTestEnvironment())
            {
                // The settings line gives a user, a password and two organizations separated by a
                // comma.
                WriteCloudSettings("user alice@example.com secret acme@cloud,tools@cloud");
                ISaveCloudEditionCreds save = new SaveCloudEditionCreds();

                // The saved credentials are read back unchanged from the client configuration.
                Assert.True(save.ToClientConf(new CloudEditionCreds.Data(
                    "alice@example.com", "secret", SEIDWorkingMode.LDAPWorkingMode)));
                CloudEditionCreds.Data creds = CloudEditionCreds.GetFromClientConf();
                Assert.Equal("alice@example.com", creds.Email);
                Assert.Equal("secret", creds.Password);

                // The test points at the GUI config file, resets it and clears the default cloud
                // server, so GetFirstCloudServer has to choose one.
                PlasticGuiConfig.SetConfigFile(PlasticGuiConfig.PLASTIC_GUI_CONFIG_FILE);
                PlasticGuiConfig.ResetForTesting();
                PlasticGuiConfig.Get().Configuration.DefaultCloudServer = null;
                // The first listed organization is chosen, and its organization name is the part
                // before "@cloud".
                GetFirstCloudServer.Initialize(new PlasticWebRestApi(), env.ProgressControls, this);
                Assert.Equal("acme@cloud", mCloudServer);
                Assert.Equal("acme", CloudOrganizationName.GetFromCloudServer(mCloudServer));

                // Resetting again reloads the configuration, which shows the chosen server was
                // also stored as the default.
                PlasticGuiConfig.ResetForTesting();
                Assert.Equal("acme@cloud", PlasticGuiConfig.Get().Configuration.DefaultCloudServer);

                // Removing the single sign-on entries leaves the client configuration with no
                // working mode assigned.
                RemoveSSOEntriesFromConfigFiles.RemoveEntriesFromFiles();
                Assert.Equal(SEIDWorkingMode.Unassigned, ClientConfig.Get().GetSEIDWorkingMode());
                Assert.Empty(env.ProgressControls.Errors);
            }
        }

        [Fact]
        public async Task WelcomeStepsAnswerFromTheCloudSettings()
        {
            using (HomeTestEnvironment env = new HomeTestEnvironment())
            using (HttpListener web = StartWebListener(out string webUrl))
            {
                // The settings list two regions by id and display name, plus a web line holding
                // the listener's address.
                WriteCloudSettings(
                    "user alice@example.com secret acme@cloud",
                    "region eu-west Europe West",
                    "region us-east US East",
                    "web " + webUrl);
                PlasticWebRestApi restApi = new PlasticWebRestApi();
                // The context request starts before GetWelcomePage runs, so the incoming request
                // is caught.
                Task<HttpListenerContext> welcomeRequest = web.GetContextAsync();

                GetDatacenters.Run(restApi, env.ProgressControls, this);
                IsValidOrganization.Run("newco", null, null, restApi, this);
                // The leading space in the email is trimmed before the sent notification.
                RecoverOrganizationFromEmail.Run(" alice@example.com", restApi, env.ProgressControls, this);
                GetWelcomePage.Run(restApi, "acme@cloud", false);

                Assert.Equal(new[] { "Europe West", "US East" }, mDatacenters);
                Assert.Equal(new[] { "available newco", "sent alice@example.com" }, mNotifications);

                // The test waits up to ten seconds for the request and fails if Task.Delay
                // finishes first.
                Assert.Same(welcomeRequest, await Task.WhenAny(welcomeRequest, Task.Delay(10000)));
                HttpListenerContext context = await welcomeRequest;
                // The welcome page is requested with the organization name only, without "@cloud".
                Assert.Equal("/welcome?organization=acme", context.Request.RawUrl);
                context.Response.Close();
            }
        }

        [Fact]
        public void AnOrganizationNameContainingCloudIsTakenWhole()
        {
            // Only the "@cloud" suffix is removed, so "cloud" inside the name is kept.
            Assert.Equal("cloudco", CloudOrganizationName.GetFromCloudServer("cloudco@cloud"));
            Assert.Equal("mycloud", CloudOrganizationName.GetFromCloudServer("mycloud@cloud"));
        }

        [Fact]
        public void WelcomeStepsRefuseBadInput()
        {
            using (HomeTestEnvironment env = new HomeTestEnvironment())
            {
                WriteCloudSettings("user alice@example.com secret acme@cloud");
                PlasticWebRestApi restApi = new PlasticWebRestApi();

                // The expected results, in order: a two-letter name is refused as too short, an
                // existing organization is unavailable, a malformed address is refused, and an
                // unknown address gives an email-not-sent error.
                IsValidOrganization.Run("ab", null, null, restApi, this);
                IsValidOrganization.Run("acme", null, null, restApi, this);
                RecoverOrganizationFromEmail.Run("not an email", restApi, env.ProgressControls, this);
                RecoverOrganizationFromEmail.Run("nobody@example.com", restApi, env.ProgressControls, this);

                Assert.Equal(new[]
                {
                    "failed " + PlasticLocalization.GetString(PlasticLocalization.Name.OrganizationNameTooShort),
                    "unavailable acme",
                    "error " + PlasticLocalization.GetString(PlasticLocalization.Name.EnterValidEmailAddress),
                    "error " + PlasticLocalization.GetString(PlasticLocalization.Name.EmailNotSent),
                }, mNotifications);

                ValidateEmailAndPassword.ValidationResult errors;
                // Both fields are checked in one call, so a bad email and an empty password each
                // set their own error message.
                Assert.False(ValidateEmailAndPassword.IsValid("alice", string.Empty, out errors));
                Assert.Equal(PlasticLocalization.GetString(PlasticLocalization.Name.EnterValidEmailAddress), errors.UserError);
                Assert.Equal(PlasticLocalization.GetString(PlasticLocalization.Name.EnterPassword), errors.PasswordError);
            }
        }

        static void WriteCloudSettings(params string[] lines)
        {
            File.WriteAllLines(UserConfigFolder.GetConfigFile("cloud.conf"), lines);
        }

        /// <summary>
        /// Binding a TcpListener to port 0 makes the system pick a free loopback port. That
        /// listener is then stopped so HttpListener can take the port.
        /// </summary>
        static HttpListener StartWebListener(out string url)
        {
            TcpListener portFinder = new TcpListener(IPAddress.Loopback, 0);
            portFinder.Start();
            int port = ((IPEndPoint)portFinder.LocalEndpoint).Port;
            portFinder.Stop();

            url = string.Format("http://{0}:{1}/", IPAddress.Loopback, port);
            HttpListener result = new HttpListener();
            result.Prefixes.Add(url);
            result.Start();
            return result;
        }

        void GetFirstCloudServer.IPanel.SetCloudServer(string organizationName)
        {
            mCloudServer = organizationName;
        }

        /// <summary>
        /// Only the display names are kept, and the default datacenter index is ignored.
        /// </summary>
        void GetDatacenters.INotify.Success(List<AvailableRegion> datacenters, int defaultDatacenter)
        {
            mDatacenters = datacenters.ConvertAll(d => d.DisplayName);
        }

        void GetDatacenters.INotify.Error(string message)
        {
            mNotifications.Add("error " + message);
        }

        void IsValidOrganization.INotify.OrganizationAvailable(string organizationName)
        {
            mNotifications.Add("available " + organizationName);
        }

        void IsValidOrganization.INotify.OrganizationUnavailable(string organizationName)
        {
            mNotifications.Add("unavailable " + organizationName);
        }

        void IsValidOrganization.INotify.ValidationFailed(string validationResult)
        {
            mNotifications.Add("failed " + validationResult);
        }

        void IsValidOrganization.INotify.Error(string organizationName, string message)
        {
            mNotifications.Add("error " + message);
        }

        void RecoverOrganizationFromEmail.INotify.EmailSent(string email)
        {
            mNotifications.Add("sent " + email);
        }

        void RecoverOrganizationFromEmail.INotify.Error(string message)
        {
            mNotifications.Add("error " + message);
        }

        string mCloudServer;
        List<string> mDatacenters;
        readonly List<string> mNotifications = new List<string>();
    }
}
