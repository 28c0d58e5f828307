/*
 * Lists the organizations a user account can reach by asking the web API for cloud servers with
 * each profile's token, in profile order, until one answer succeeds. Before each request the
 * profile's server connection is checked so its token is fresh, and failures there are only
 * logged. The first successful answer saves a profile for each returned server and is turned into
 * a sorted list of Cloud or Unity organization entries, with the local server appended when the
 * account has one. The credentials prompt handler is swapped out for the whole run and restored
 * afterwards.
 */
using System;
using System.Collections.Generic;

using static Codice.Client.Common.Connection.AskCredentialsToUser;
using Codice.Client.Common.Connection;
using Codice.Client.Common.WebApi;
using Codice.Client.Common.WebApi.Responses;
using Codice.Client.Common;
using Codice.CM.Common;
using Codice.LogWrapper;

namespace PlasticGui.WorkspaceWindow.Home
{
    public static class GetOrganizations
    {
        public static List<OrganizationInfo> ForAccount(
            UserAccount account,
            IPlasticWebRestApi restApi)
        {
            // The current handler is saved so the finally block can put it back even when a
            // request or the list building throws.
            IGui previousAskHandler =
                PlasticMethodExceptionHandling.GetCredentialsHandler();

            PlasticMethodExceptionHandling.
                InitializeAskCredentialsUi(null);

            try
            {
                OrganizationsResponse lastResponse = null;

                foreach (ServerProfile profile in account.Profiles)
                {
                    EnsureFreshToken(profile);

                    OrganizationsResponse response = restApi.
                        GetCloudServers(GetWebApiToken(profile));

                    // A null answer never overwrites an earlier one, so an error answer from a
                    // previous profile is kept for the fallback below.
                    lastResponse = response ?? lastResponse;

                    if (!IsSuccessfulResponse(response))
                        continue;

                    SaveProfilesForOrganizationsResponse(account, response);

                    return BuildOrganizationsList(
                        response, account);
                }

                // Reached only when no profile succeeded: a null lastResponse yields just the
                // local entry or an empty list, while a kept error answer makes
                // BuildOrganizationsList throw with its message.
                return BuildOrganizationsList(
                    lastResponse, account);
            }
            finally
            {
                PlasticMethodExceptionHandling.
                    InitializeAskCredentialsUi(previousAskHandler);
            }
        }

        static void SaveProfilesForOrganizationsResponse(
            UserAccount userAccount, OrganizationsResponse response)
        {
            foreach (string server in response.CloudServers)
                UserAccounts.SaveServerProfile(userAccount, server);
        }

        static List<OrganizationInfo> BuildOrganizationsList(
            OrganizationsResponse response,
            UserAccount account)
        {
            var result = new List<OrganizationInfo>();

            if (response == null)
            {
                if (account.HasLocalServer)
                    result.Add(OrganizationInfo.Local);

                return result;
            }

            // Only a failed answer kept as lastResponse can arrive here with an error, because
            // successful answers are checked before the call.
            if (response.Error != null)
                throw new Exception(response.Error.Message);

            UpdateCloudOrganizationSlugs.For(PlasticGui.Plastic.API, response);

            foreach (string server in response.CloudServers)
            {
                result.Add(BuildOrganizationInfo(server, response.OrganizationInfo));
            }

            // Ordinal ordering puts uppercase before lowercase, and Local is added after the sort
            // so it always comes last.
            result.Sort((x, y) => string.Compare(
                x.DisplayName, y.DisplayName, StringComparison.Ordinal));

            if (account.HasLocalServer)
                result.Add(OrganizationInfo.Local);

            return result;
        }

        static void EnsureFreshToken(ServerProfile profile)
        {
            // The wildcard cloud profile names no single server to check, so it goes straight to
            // token building.
            if (profile.Server == UserAccount.ANY_CLOUD_SERVER)
                return;

            try
            {
                PlasticGui.Plastic.API.CheckServerConnection(profile.Server);
            }
            catch (Exception ex)
            {
                mLog.ErrorFormat(
                    "Cannot check connection with server {0}: {1}",
                    profile.Server, ex.Message);
                mLog.Debug(ex.StackTrace);
            }
        }

        static string GetWebApiToken(ServerProfile profile)
        {
            return PlasticGui.Plastic.API.
                BuildWebApiTokenForCloudEditionForUser(
                    profile.Server, profile.WorkingMode, profile.SecurityConfig);
        }

        static bool IsSuccessfulResponse(OrganizationsResponse result)
        {
            if (result == null)
                return false;

            return result.Error == null;
        }

        static OrganizationInfo BuildOrganizationInfo(
            string server,
            Dictionary<string,
                OrganizationsResponse.OrganizationInformation> organizationsInfo)
        {
            string genesisOrgId = null;

            // Servers without a genesis org id become plain Cloud entries named from the server.
            if (!CloudServer.TryGetGenesisOrgId(server, ref genesisOrgId))
                return BuildCloudOrganizationInfo(server);

            return BuildUnityOrganizationInfo(
                server, genesisOrgId, organizationsInfo);
        }

        static OrganizationInfo BuildCloudOrganizationInfo(string server)
        {
            return new OrganizationInfo(
                CloudServer.GetOrganizationName(server),
                server,
                server,
                OrganizationInfo.OrganizationType.Cloud);
        }

        static OrganizationInfo BuildUnityOrganizationInfo(
            string server,
            string genesisOrgId,
            Dictionary<string,
                OrganizationsResponse.OrganizationInformation> organizationsInfo)
        {
            OrganizationsResponse.OrganizationInformation orgInfo;
            // A genesis id missing from the answer's organization info also falls back to a Cloud
            // entry.
            if (!organizationsInfo.TryGetValue(genesisOrgId, out orgInfo))
                return BuildCloudOrganizationInfo(server);

            // Unity entries show the organization's display name and a display form of the server,
            // while the raw server is passed as the third argument.
            OrganizationInfo result = new OrganizationInfo(
                orgInfo.DisplayName,
                ResolveServer.ToDisplayString(server),
                server,
                OrganizationInfo.OrganizationType.Unity);

            result.GenesisOrganizationId = orgInfo.GenesisOrganizationId;
            return result;
        }

        static readonly ILog mLog = LogManager.GetLogger("GetOrganizations");
    }
}
