/*
 * Loads repositories from a provider on a worker thread and fills a table with them, keeping the
 * requested rows selected. FillTable resolves the typed server and collects the provider's
 * results. On completion it hides progress and fills the table even after a failure, but saves the
 * last used server and shows help only on success. A flag cleared in the completion delegate makes
 * new requests be ignored while a load is running, and the refresh listener is notified after
 * every attempt.
 */
using System.Collections.Generic;

using Codice.Client.Common;
using Codice.Client.Common.Servers;
using Codice.Client.Common.Threading;
using static Codice.Client.Common.GuiMessage;
using Codice.CM.Common;

using PlasticGui.Help;

namespace PlasticGui.WorkspaceWindow.Home.Repositories
{
    public class FillRepositoriesTable
    {
        public FillRepositoriesTable(IRepositoriesProvider repositoriesProvider)
        {
            mRepositoriesProvider = repositoriesProvider;
        }

        public bool IsUpdating
        {
            get { return mbIsUpdating; }
        }

        public void FillTable(
            IPlasticTable<RepositoryInfo> table,
            List<RepositoryInfo> repositoriesToSelect,
            IProgressControls progressControls,
            IRepositoriesViewRefreshListener refreshListener,
            ISaveLastUsedServer saveLastUsedServer,
            IGuiMessage guiMessage,
            GuiHelp guiHelp,
            ShowHelp.IHelpPanel helpPanel,
            IGetFilterText getFilterText,
            string server,
            bool isCloud,
            bool includeDeleted,
            bool isModalMode)
        {
            // A call made while a load is pending returns at once, so the second request is
            // dropped, not queued.
            if (mbIsUpdating)
                return;

            mbIsUpdating = true;

            progressControls.ShowProgress(PlasticLocalization.GetString(
                PlasticLocalization.Name.LoadingRepositories));

            List<RepositoryInfo> repos = new List<RepositoryInfo>();
            // The worker thread overwrites this with the resolved server, and the completion
            // delegate saves that value as the last used server.
            string resolvedServer = server;

            IThreadWaiter waiter = isModalMode
                ? ThreadWaiter.GetModalWaiter()
                : ThreadWaiter.GetWaiter();

            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    resolvedServer = Plastic.API.ResolveServerFromUserInput(server);
                    // The provider's flag asks it to filter deleted repositories, so they are
                    // excluded unless includeDeleted is set.
                    foreach (RepositoryInfo repInfo in mRepositoriesProvider.GetRepositories(resolvedServer, !includeDeleted))
                    {
                        repos.Add(repInfo);
                    }
                },
                /*afterOperationDelegate*/delegate
                {
                    try
                    {
                        progressControls.HideProgress();

                        // On failure the rows gathered before the exception are still shown,
                        // possibly none, and the error is displayed; the server is not saved and
                        // no help is shown.
                        if (waiter.Exception != null)
                        {
                            table.FillEntriesAndSelectRows(
                                repos, repositoriesToSelect,
                                getFilterText.Get());

                            ExceptionsHandler.DisplayException(guiMessage, waiter.Exception);
                            return;
                        }

                        saveLastUsedServer.Save(resolvedServer);

                        table.FillEntriesAndSelectRows(
                            repos, repositoriesToSelect, getFilterText.Get());

                        // Help receives the unfiltered count and the server text as typed, not the
                        // resolved one.
                        RepositoriesViewHelp.Show(
                            guiHelp, helpPanel, getFilterText.Get(),
                            repos.Count, server, isCloud, false);
                    }
                    finally
                    {
                        // This runs even if filling the table throws, so the flag is always
                        // cleared and later loads are not blocked.
                        mbIsUpdating = false;
                        NotifyRefreshListener(refreshListener);
                    }
                });
        }

        void NotifyRefreshListener(IRepositoriesViewRefreshListener refreshListener)
        {
            if (refreshListener == null)
                return;

            refreshListener.OnViewRefreshed();
        }

        IRepositoriesProvider mRepositoriesProvider;

        /// <summary>
        /// Set before the worker starts and cleared in the completion delegate; while it is set,
        /// FillTable ignores calls.
        /// </summary>
        volatile bool mbIsUpdating = false;

        public class SaveLastUsedServer : ISaveLastUsedServer
        {
            public SaveLastUsedServer(bool bSaveLastUsedServer)
            {
                mbSaveLastUsedServer = bSaveLastUsedServer;
            }

            void ISaveLastUsedServer.Save(string server)
            {
                // When constructed with false, Save does nothing, so neither the recent servers
                // list nor the configuration is touched.
                if (!mbSaveLastUsedServer)
                    return;

                KnownServers.AddRecent(server);

                PlasticGuiConfig.Get().Configuration.LastUsedRepServer = server;
                PlasticGuiConfig.Get().Save();
            }

            bool mbSaveLastUsedServer;
        }

        public interface IGetFilterText
        {
            string Get();
        }

        public interface ISaveLastUsedServer
        {
            void Save(string server);
        }
    }
}
