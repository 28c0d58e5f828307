/*
 * Fills a panel with the cloud server to use. The configured default is used when there is one.
 * Otherwise it is fetched from the web API on a background thread using the credentials stored in
 * the client configuration. The fetched value is saved to the GUI configuration and passed to the
 * panel, with errors shown through the progress controls.
 */
using Codice.Client.Common.Threading;
using Codice.Client.Common.WebApi;
using Codice.Client.Common.WebApi.Responses;

using Codice.CM.Common;
using Codice.CM.Common.WebApi;

namespace PlasticGui.Configuration.CloudEdition
{
    public static class GetFirstCloudServer
    {
        public interface IPanel
        {
            void SetCloudServer(string organizationName);
        }

        public static void Initialize(
            IPlasticWebRestApi restApi,
            IProgressControls progressControls,
            IPanel panel)
        {
            // Only null counts as unset, so a configured empty string is passed to the panel as it
            // is.
            string cloudServer = PlasticGuiConfig.Get().Configuration.DefaultCloudServer;
            if (cloudServer != null)
            {
                panel.SetCloudServer(cloudServer);
                return;
            }

            AsyncRetrieveCloudServer(restApi, progressControls, panel);
        }

        /// <summary>
        /// Returns the first cloud server the account can see. It returns an empty string if the
        /// response carries an error or lists no servers.
        /// </summary>
        public static string GetCloudServer(IPlasticWebRestApi restApi, string userName, string password)
        {
            OrganizationsResponse response = restApi.GetCloudServers(
                BuildWebApiBasicCredentials.FromUserPassword(userName, password));

            if (response.Error != null)
                return string.Empty;

            if (response.CloudServers.Count == 0)
                return string.Empty;

            return response.CloudServers[0];
        }

        static void AsyncRetrieveCloudServer(
            IPlasticWebRestApi restApi,
            IProgressControls progressControls,
            IPanel panel)
        {
            string cloudServer = null;
            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOperationDelegate*/
                delegate
                {
                    CloudEditionCreds.Data creds = CloudEditionCreds.GetFromClientConf();

                    // Only LDAP working mode credentials are used. In any other mode cloudServer
                    // stays null and the after-operation delegate reports that the organization
                    // could not be found.
                    if (creds.WorkingMode != SEIDWorkingMode.LDAPWorkingMode)
                        return;

                    cloudServer = GetCloudServer(restApi, creds.Email, creds.Password);

                    // Saves whatever GetCloudServer returned, including an empty string.
                    SaveCloudServer.ToPlasticGuiConfig(cloudServer);
                },
                /*afterOperationDelegate*/
                delegate 
                {
                    // An exception before cloudServer is assigned leaves it null, so both error
                    // messages are shown.
                    if (waiter.Exception != null)
                    {
                        string message = string.Format(
                            "{0}: {1}",
                            PlasticLocalization.GetString(PlasticLocalization.Name.CantRetrieveCloudOrganization),
                            waiter.Exception.Message);

                        progressControls.ShowError(message);
                    }

                    if (cloudServer == null)
                    {
                        progressControls.ShowError(PlasticLocalization.GetString(
                            PlasticLocalization.Name.CouldNotGetOrganizationName, "plastic"));
                    }

                    // The panel is always called, even with null after a failure.
                    panel.SetCloudServer(cloudServer);
                });
        }
    }
}
