/*
 * Checks two kinds of notification. For the workspace-mode notice, the Plastic client's panel
 * shows it only for a Gluon workspace, and the Gluon client's panel shows it only for one that is
 * not Gluon. For the notification bar, a workspace on a cloud server gets its organization's
 * support and subscription actions, and a workspace on a local server gets none.
 * LaunchNotificationAction is checked to open each link through the OpenBrowser.Opener hook. The
 * tests that replace the global Plastic.API reset it in finally.
 */
using System.Collections.Generic;
using System.IO;

using Codice.CM.Common;
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.Client.Common.WebApi;
using Codice.Client.Common.WebApi.Responses;
using Codice.Utils;
using PlasticGui.WorkspaceWindow;
using PlasticGui.WorkspaceWindow.NotificationBar;
using Xunit;

namespace PlasticGui.Tests
{
    public class NotificationBarTests
    {
        [Fact]
        public void WorkspaceModeNotificationShowsWhenTheWorkspaceIsOfTheOtherClient()
        {
            GuiHelpTests.WithConfigFolder(folder =>
            {
                PlasticAPI api = new PlasticAPI();
                Plastic.API = api;
                try
                {
                    // The server has the host:port form of a non-cloud server.
                    api.CreateRepository("modes:8087", "game");
                    WorkspaceInfo wkInfo = api.CreateWorkspace(Path.Combine(folder, "wk"), "wk", "game@modes:8087");

                    Panel plasticPanel = new Panel();
                    Panel gluonPanel = new Panel();
                    WorkspaceModeNotificationUpdater plastic =
                        WorkspaceModeNotificationUpdater.BuildForPlastic(wkInfo, plasticPanel, new Timers());
                    WorkspaceModeNotificationUpdater gluon =
                        WorkspaceModeNotificationUpdater.BuildForGluon(null, gluonPanel, new Timers());

                    plastic.Start();
                    gluon.SetWorkspace(wkInfo);
                    // A new workspace is not Gluon, so the Plastic panel hides the notice and the
                    // Gluon panel shows it.
                    Assert.Equal(new[] { "Hide" }, plasticPanel.Calls);
                    Assert.Equal(new[] { "Show" }, gluonPanel.Calls);

                    ((IPlasticAPI)api).SetAsGluonWorkspace(wkInfo);
                    ((IWorkspaceModeNotificationUpdater)plastic).Update();
                    ((IWorkspaceModeNotificationUpdater)gluon).Update();
                    plastic.Dispose();

                    Assert.Equal(new[] { "Hide", "Show" }, plasticPanel.Calls);
                    Assert.Equal(new[] { "Show", "Hide" }, gluonPanel.Calls);
                }
                finally
                {
                    Plastic.API = null;
                }
            });
        }

        [Fact]
        public void NotificationBarShowsTheCloudOrganizationActionsOfTheWorkspace()
        {
            GuiHelpTests.WithConfigFolder(folder =>
            {
                // Supplies a user entry for the cloud server and the web base address that the
                // action links are built from.
                File.WriteAllLines(Path.Combine(folder, "cloud.conf"), new[]
                {
                    "user ann@acme.example secret notifybar@cloud",
                    "web https://web.vendor.example"
                });
                PlasticAPI api = new PlasticAPI();
                Plastic.API = api;
                try
                {
                    api.CreateRepository("notifybar@cloud", "game");
                    api.CreateRepository("notifybar:8087", "tools");
                    WorkspaceInfo cloudWk = api.CreateWorkspace(Path.Combine(folder, "wk"), "wk", "game@notifybar@cloud");
                    WorkspaceInfo localWk = api.CreateWorkspace(Path.Combine(folder, "tools"), "tools", "tools@notifybar:8087");

                    Bar bar = new Bar();
                    NotificationBarUpdater updater = new NotificationBarUpdater(
                        bar, new PlasticWebRestApi(), new Timers(), new Config(), "plastic", "11.0", "linux");

                    updater.SetWorkspace(cloudWk);
                    Assert.Equal("notifybar@cloud", bar.CloudServer.CloudServer);
                    // The organization is the part of the cloud server before "@", here notifybar.
                    // It goes into the organization query of the support link and into the
                    // organizations path of the subscription link, both under the configured web
                    // base.
                    Assert.Equal("https://web.vendor.example/support?organization=notifybar", bar.Contact.Url);
                    Assert.Equal("https://web.vendor.example/organizations/notifybar/subscription", bar.Subscription.Url);

                    updater.SetWorkspace(localWk);
                    // For the local-server workspace, the bar is set with no cloud server and no
                    // contact action.
                    Assert.Null(bar.CloudServer);
                    Assert.Null(bar.Contact);
                }
                finally
                {
                    Plastic.API = null;
                }
            });
        }

        [Fact]
        public void NotificationActionOpensItsPage()
        {
            List<string> opened = new List<string>();
            // Replacing the opener records each address in place of opening a browser. It is
            // restored to null in finally.
            OpenBrowser.Opener = opened.Add;
            try
            {
                CloudServerInfo cloud = new CloudServerInfo { CloudServer = "acme@cloud", IsCloudServer = true };
                LaunchNotificationAction.For(cloud, "https://vendor.example/acme/support", true);
                LaunchNotificationAction.For(cloud, "https://vendor.example/acme/subscription", false);
            }
            finally
            {
                OpenBrowser.Opener = null;
            }

            // Both actions open their page, whichever flag is passed, and in the order they were
            // launched.
            Assert.Equal(new[] { "https://vendor.example/acme/support", "https://vendor.example/acme/subscription" }, opened);
        }

        /// <summary>
        /// Keeps the arguments of the latest SetActions call, so a later workspace overwrites the
        /// earlier one.
        /// </summary>
        class Bar : INotificationBar
        {
            internal CloudServerInfo CloudServer;
            internal CloudOrganizationHelpActionsResponse.HelpAction Subscription;
            internal CloudOrganizationHelpActionsResponse.HelpAction Contact;

            public void SetActions(
                CloudServerInfo cloudServerInfo,
                CloudOrganizationHelpActionsResponse.HelpAction subscription,
                CloudOrganizationHelpActionsResponse.HelpAction contact)
            {
                CloudServer = cloudServerInfo;
                Subscription = subscription;
                Contact = contact;
            }
        }

        /// <summary>
        /// Has no default cloud server or profile. Every server gets an LDAP profile whose
        /// credentials are a user and a ciphered password.
        /// </summary>
        class Config : NotificationBarUpdater.INotificationBarConfig
        {
            public string GetDefaultCloudServer() { return null; }
            public ServerProfile GetDefaultProfile() { return null; }

            public ServerProfile GetProfileForServer(string server)
            {
                return new ServerProfile(server, SEIDWorkingMode.LDAPWorkingMode,
                    "ann@acme.example:" + CryptoServices.GetCipherPassword("secret"));
            }
        }

        /// <summary>
        /// Records show and hide calls in order for the sequence assertions.
        /// </summary>
        class Panel : WorkspaceModeNotificationUpdater.IWorkspaceModeNotificationPanel
        {
            internal readonly List<string> Calls = new List<string>();

            public void ShowNotification() { Calls.Add("Show"); }
            public void HideNotification() { Calls.Add("Hide"); }
        }

        /// <summary>
        /// Returns a real PlasticTimer for whatever interval the updater asks for.
        /// </summary>
        class Timers : IPlasticTimerBuilder
        {
            public IPlasticTimer Get(bool bModalMode, int interval, ThreadWaiter.TimerTick tick)
            {
                return new PlasticTimer(interval, tick);
            }
        }
    }
}
