/*
 * Covers licence handling from two sides. A trial licence client talks to a LocalHttpServer whose
 * address it reads from triallicense.conf in a temporary config folder, and a LicenseUpdater
 * reports to a listener for a workspace. The date rules LicenseData applies to trial, named and
 * unlimited licences are checked separately. The HTTP handler answers any path ending in /isactive
 * with false and every other path with 403, so both the session check and the licence request fail
 * in known ways.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Codice.CM.Common;
using PlasticGui.WorkspaceWindow.License;
using WindowsGui.View.License;
using Xunit;

namespace PlasticGui.Tests
{
    [Collection("ConfigFolder")]
    public class LicenseTests
    {
        [Fact]
        public void TrialLicenceIsRefusedByTheLicenceServiceAndNoLicenceIsReported()
        {
            using (LocalHttpServer service = new LocalHttpServer((method, path, body) =>
                path.EndsWith("/isactive") ?
                    new KeyValuePair<int, string>(200, "false") :
                    new KeyValuePair<int, string>(403, "No trial licence is granted")))
            {
                GuiHelpTests.WithConfigFolder(folder =>
                {
                    // Writing the server address here is what sends the client to the local
                    // server, as the logged request below shows.
                    File.WriteAllText(Path.Combine(folder, "triallicense.conf"), service.BaseAddress + "\n");

                    using (TrialLicenseClient client = new TrialLicenseClient())
                    {
                        // The body false from the /isactive answer becomes a false result.
                        Assert.False(client.IsExistingSession("session-1"));
                        // The 403 body comes back verbatim as the exception message.
                        Exception refused = Assert.Throws<Exception>(() => client.GetTrialLicense("session-1", "team"));
                        Assert.Equal("No trial licence is granted", refused.Message);
                    }

                    // The trailing space is the empty request body in the server's method, path
                    // and body record.
                    Assert.Contains("GET /license/session-1/team ", service.Requests);

                    PlasticAPI api = new PlasticAPI();
                    api.CreateRepository("licence:8087", "game");
                    WorkspaceInfo wkInfo = api.CreateWorkspace(Path.Combine(folder, "wk"), "wk", "game@licence:8087");

                    List<LicenseData> reported = new List<LicenseData>();
                    LicenseUpdater updater = new LicenseUpdater(wkInfo);
                    Listener listener = new Listener(reported);
                    updater.AddListener(listener);
                    // Start followed at once by Dispose must still deliver exactly one report: a
                    // null licence for the workspace's server.
                    updater.Start();
                    updater.Dispose();

                    Assert.Equal(new LicenseData[] { null }, reported);
                    Assert.Equal("licence:8087", listener.Server);
                });
            }
        }

        [Fact]
        public void ExpiryAndRemainingDaysDependOnTheKindOfLicence()
        {
            // For the built-in trial, 40 days have passed since generation against 30 allowed, so
            // it counts as expired although ExpirationDate is a year ahead, and remaining days are
            // 0 rather than -10.
            LicenseData trial = new LicenseData
            {
                ClientName = "Plastic SCM trial",
                GenerationDate = DateTime.Now.AddDays(-40),
                NumberOfDays = 30,
                ExpirationDate = DateTime.Now.AddYears(1)
            };
            Assert.True(trial.IsBuiltinTrialLicense());
            Assert.True(trial.IsExpired());
            Assert.Equal(0, trial.GetRemainingDaysForUser());

            // 10.5 days left gives 10 remaining days, which counts as expiring soon but not as
            // expiring tomorrow.
            LicenseData commercial = new LicenseData
            {
                ClientName = "Acme",
                ExpirationDate = DateTime.Now.AddDays(10.5),
                LicenseType = EnumLicenseType.Named
            };
            Assert.True(commercial.IsCommercialLicense());
            Assert.False(commercial.IsExpired());
            Assert.Equal(10, commercial.GetRemainingDaysForUser());
            Assert.True(commercial.IsExpiringSoon());
            Assert.False(commercial.IsExpiringTomorrow());

            commercial.ExpirationDate = DateTime.Now.AddDays(-2);
            Assert.True(commercial.IsExpired());

            // An unlimited licence is not expired and not expiring soon even with its expiration
            // date two days in the past.
            commercial.LicenseType = EnumLicenseType.Unlimited;
            Assert.False(commercial.IsExpired());
            Assert.False(commercial.IsExpiringSoon());
        }

        /// <summary>
        /// Adds every reported licence to the shared list and keeps the server of the last report.
        /// </summary>
        class Listener : LicenseUpdater.ILicenseListener
        {
            internal Listener(List<LicenseData> reported)
            {
                mReported = reported;
            }

            internal string Server;

            public void Update(LicenseData licenseData, string server)
            {
                mReported.Add(licenseData);
                Server = server;
            }

            readonly List<LicenseData> mReported;
        }
    }
}
