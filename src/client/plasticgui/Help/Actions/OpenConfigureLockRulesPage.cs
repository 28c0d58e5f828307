/*
 * Opens the web page for configuring lock rules on a repository's server. The workspace overload
 * resolves the server inside a thread waiter and opens the browser afterwards; the string overload
 * opens it directly.
 */
using System;

using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.CM.Common;
using Codice.Utils;

namespace PlasticGui.Help.Actions
{
    public static class OpenConfigureLockRulesPage
    {
        public static void Run(WorkspaceInfo wkInfo, IPlasticAPI api)
        {
            string url = string.Empty;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    url = GetLockRulesConfigUrl(api.GetRepositorySpec(wkInfo).Server);
                },
                /*afterOperationDelegate*/ delegate
                {
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    OpenBrowser.TryOpen(url);
                });
        }

        public static void Run(string server)
        {
            OpenBrowser.TryOpen(GetLockRulesConfigUrl(server));
        }

        static string GetLockRulesConfigUrl(string server)
        {
            // There are three cases. The server name "local", in any letter case, gives the fixed
            // help page. A server with an organization gives that organization's dashboard page.
            // Any other server gives the on-premises page built from its host name.
            if (server.Equals("local", StringComparison.OrdinalIgnoreCase))
                return CLOUD_EDITION_LOCK_RULES_HELP;

            string organization = ServerOrganizationParser.GetOrganizationFromServer(server);

            if (string.IsNullOrEmpty(organization))
                return string.Format(ONPREMISES_LOCK_RULES_PATH, GetServerName(server));

            return UnityUrl.UnityDashboard.Plastic.GetForConfigureLockRules(organization);
        }

        static string GetServerName(string server)
        {
            // Drops everything from the first colon on. Example: "srv:8087" gives "srv", and a
            // name without a colon is returned unchanged.
            int portSepIndex = server.IndexOf(':');
            return portSepIndex == -1 ?
                server : server.Remove(portSepIndex);
        }

        const string ONPREMISES_LOCK_RULES_PATH =
            "http://{0}:7178/configuration/lock-rules";

        const string CLOUD_EDITION_LOCK_RULES_HELP =
            "https://www.vendor.example/download/help/cloudeditionlockrules";
    }
}
