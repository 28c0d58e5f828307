/*
 * Fills a server list control with the known servers combined with extraServers. Every public
 * entry point goes through Execute, passing a function that computes the list.
 * KnownServers.NeedsToQueryCloudServer is evaluated when the call is made. If it is false, the
 * list is computed and filled at once on the caller's thread. If it is true, the list is computed
 * in the background behind a progress message, using a modal or non-modal waiter. On the
 * background path, errors are displayed and the list is left unfilled.
 */
using System;
using System.Collections.Generic;

using Codice.Client.Common;
using Codice.Client.Common.Servers;
using Codice.Client.Common.Threading;
using Codice.Client.Common.WebApi;

namespace PlasticGui.WorkspaceWindow.Servers
{
    public static class KnownServersListOperations
    {
        public interface IKnownServersList
        {
            void FillValues(List<string> values);
        }

        public static void GetCombinedServers(
            bool bIsModal,
            List<string> extraServers,
            IProgressControls progressControls,
            IKnownServersList serversList,
            IPlasticWebRestApi restApi,
            ProfileManager profileManager)
        {
            Execute(
                bIsModal,
                KnownServers.NeedsToQueryCloudServer(),
                () =>
                    KnownServers.GetCombined(extraServers, restApi, profileManager),
                progressControls,
                serversList);
        }

        public static void GetCombinedServersForRepositoriesView(
            bool bIsModal,
            bool bSaveLastUsedServer,
            List<string> extraServers,
            IProgressControls progressControls,
            IKnownServersList serversList,
            IPlasticWebRestApi restApi,
            ProfileManager profileManager)
        {
            // When true, this uses the same query as GetCombinedServers. Otherwise it uses the
            // repository-list query.
            if (bSaveLastUsedServer)
            {
                GetCombinedServers(
                    bIsModal,
                    extraServers,
                    progressControls,
                    serversList,
                    restApi,
                    profileManager);

                return;
            }

            GetCombinedServersForRepositoryList(
                bIsModal,
                extraServers,
                progressControls,
                serversList,
                restApi,
                profileManager);
        }

        public static void GetCombinedServersForRepositoryList(
            bool bIsModal,
            List<string> extraServers,
            IProgressControls progressControls,
            IKnownServersList serversList,
            IPlasticWebRestApi restApi,
            ProfileManager profileManager)
        {
            Execute(
                bIsModal,
                KnownServers.NeedsToQueryCloudServer(),
                () =>
                    KnownServers.GetCombinedServersForRepositoryList(extraServers, restApi, profileManager),
                progressControls,
                serversList);
        }

        static void Execute(
            bool bIsModal,
            bool mustRunInBackground,
            Func<List<string>> getServers,
            IProgressControls progressControls,
            IKnownServersList serversList)
        {
            // On the direct path no progress is shown, and exceptions reach the caller.
            if (!mustRunInBackground)
            {
                serversList.FillValues(getServers());
                return;
            }

            progressControls.ShowProgress(PlasticLocalization.GetString(
                PlasticLocalization.Name.KnownServersListRetrievingCloudOrgsProgress));

            // bIsModal only chooses the waiter type; both get the same argument.
            IThreadWaiter waiter = bIsModal ? ThreadWaiter.GetModalWaiter(50) : ThreadWaiter.GetWaiter(50);

            // Written by the background delegate and read in the completion delegate, which runs
            // after it.
            List<string> servers = null;
            waiter.Execute(
                () =>
                {
                    servers = getServers();
                },
                () =>
                {
                    // Progress is hidden before the error check, so it is cleared on failure as
                    // well.
                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    serversList.FillValues(servers);
                });
        }
    }
}
