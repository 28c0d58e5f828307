/*
 * Tests saving, loading, finding and deleting user accounts, listing organizations through the web
 * API, and combining known servers. The tests write a cloud.conf file into the configuration
 * folder, and the expected organizations and credential outcomes match what that file lists. The
 * class receives the combined server list through IKnownServersList.FillValues, which stores it in
 * mServers.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Codice.Client.Common;
using Codice.Client.Common.WebApi;
using Codice.CM.Common;
using PlasticGui.WorkspaceWindow.Home;
using PlasticGui.WorkspaceWindow.Servers;
using Xunit;

namespace PlasticGui.Tests.Home
{
    [Collection("PlasticAPI")]
    public class UserAccountsTests : KnownServersListOperations.IKnownServersList
    {
        [Fact]
        public void AccountsAreSavedLoadedFoundAndDeleted()
        {
            using (HomeTestEnvironment env = new HomeTestEnvironment())
            {
                // One line holding a user, a password and two comma-separated cloud servers, from
                // which the test expects two organizations.
                WriteCloudSettings("user alice@example.com secret acme@cloud,tools@cloud");

                // An on-premises account for env.Server; saving it also makes it the client
                // configuration's profile, which FindUserAccount relies on below.
                UserAccounts.SaveAccount(env.Server, "bob", "pw", SEIDWorkingMode.UPWorkingMode, null, null);
                UserAccounts.SaveAccount(UserAccount.ANY_CLOUD_SERVER, "alice@example.com", "secret",
                    SEIDWorkingMode.LDAPWorkingMode, null, null);

                List<UserAccount> accounts = UserAccounts.Load();
                // Load returns the cloud account first here, and the index lookups below depend on
                // that order.
                Assert.Equal(new[] { "alice@example.com", "bob" }, accounts.ConvertAll(a => a.UserName));
                UserAccount alice = accounts[0];
                UserAccount bob = accounts[1];
                Assert.Equal(UserAccount.Type.Cloud, alice.AccountType);
                Assert.True(bob.HasClientConfProfile);

                List<OrganizationInfo> organizations = GetOrganizations.ForAccount(alice, new PlasticWebRestApi());
                Assert.Equal(new[] { "acme", "tools" }, organizations.ConvertAll(o => o.OrganizationName));

                ServerProfile clientConfProfile = BuildWellKnownServerProfile.ForClientConfigData(
                    ClientConfig.Get().GetClientConfigData());
                Assert.Same(bob, FindUserAccount.ForServerProfile(clientConfProfile, accounts));

                // The expected list is the extra server, then the configured server, then the
                // cloud servers of the account's organizations.
                KnownServersListOperations.GetCombinedServers(false, new List<string> { "extra:8087" },
                    env.ProgressControls, this, new PlasticWebRestApi(), new ProfileManager());
                Assert.Equal(new[] { "extra:8087", env.Server, "acme@cloud", "tools@cloud" }, mServers);

                // Deleting the account behind the client configuration switches the default server
                // to the any-cloud value "*@cloud".
                UserAccounts.DeleteAccount(bob, accounts);
                Assert.Equal("alice@example.com", Assert.Single(UserAccounts.Load()).UserName);
                Assert.Equal("*@cloud", ClientConfig.Get().GetDefaultServer());
            }
        }

        [Fact]
        public void OrganizationsAreNotListedForWrongCredentials()
        {
            using (HomeTestEnvironment env = new HomeTestEnvironment())
            {
                WriteCloudSettings("user alice@example.com secret acme@cloud");
                UserAccounts.SaveAccount(UserAccount.ANY_CLOUD_SERVER, "alice@example.com", "wrong",
                    SEIDWorkingMode.LDAPWorkingMode, null, null);

                UserAccount alice = Assert.Single(UserAccounts.Load());

                // A wrong password makes ForAccount throw a plain Exception with the
                // invalid-credentials message.
                Exception error = Assert.Throws<Exception>(
                    () => GetOrganizations.ForAccount(alice, new PlasticWebRestApi()));
                Assert.Equal("The user or the password is not valid.", error.Message);
            }
        }

        /// <summary>
        /// Needs no environment because the accounts are built in memory.
        /// </summary>
        [Fact]
        public void TheNearestAccountIsThePreviousOneOfTheSameType()
        {
            UserAccount first = new UserAccount("ann", null, UserAccount.Type.OnPrem);
            UserAccount cloud = new UserAccount("carl", null, UserAccount.Type.Cloud);
            UserAccount second = new UserAccount("bea", null, UserAccount.Type.OnPrem);
            List<UserAccount> accounts = new List<UserAccount> { first, cloud, second };

            // Each on-premises account finds the other one; the cloud account has no other cloud
            // account and is expected to get the account just before it.
            Assert.Same(first, UserAccounts.FindNearestAccount(second, accounts));
            Assert.Same(second, UserAccounts.FindNearestAccount(first, accounts));
            Assert.Same(first, UserAccounts.FindNearestAccount(cloud, accounts));
        }

        static void WriteCloudSettings(params string[] lines)
        {
            // Writes into the configuration folder location returned by UserConfigFolder,
            // overwriting any earlier file there.
            File.WriteAllLines(Codice.Utils.UserConfigFolder.GetConfigFile("cloud.conf"), lines);
        }

        void KnownServersListOperations.IKnownServersList.FillValues(List<string> values)
        {
            // Keeps the combined list so the test can compare it.
            mServers = values;
        }

        List<string> mServers;
    }
}
