/*
 * Loads the repository list on a background thread and pushes the sorted result to every given
 * panel on completion. An empty cloud server means all repositories are listed, otherwise those of
 * that cloud server. On success each panel is filled, has its last-used repository selected and,
 * when the list is non-empty, is focused with its validation label hidden. A load error is shown
 * on all panels.
 */
using System.Collections;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.Client.Common.Threading;

namespace PlasticGui.Configuration
{
    public static class LoadRepositoriesInPanels
    {
        /// <summary>
        /// With no panels passed, the repositories are still loaded but nothing is updated.
        /// </summary>
        public static void Async(
            string cloudServer,
            params IPanel[] panels)
        {
            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            List<string> repositories = new List<string>();

            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    // Replaces the empty list created above; if the load throws, the original
                    // empty list remains but is not used, because the error branch returns first.
                    repositories = GetSortedRepositories(cloudServer);
                },
                /*afterOperationDelegate*/ delegate
                {
                    if (waiter.Exception != null)
                    {
                        ShowError(waiter.Exception.Message, panels);
                        return;
                    }

                    FillRepositories(repositories, panels);
                    // The panels are filled before the last-used repository is selected, so the
                    // selection can find it among the filled items.
                    SelectLastUsedRepositories(panels);

                    if (repositories.Count > 0)
                    {
                        FocusRepository(panels);
                        HideValidationLabel(panels);
                        return;
                    }

                    // With a cloud server and no repositories, the method returns silently: no
                    // error is shown and the validation label is left as it was.
                    if (!string.IsNullOrEmpty(cloudServer))
                        return;

                    ShowError(
                        PlasticLocalization.GetString(PlasticLocalization.Name.NoRepositoriesFound),
                        panels);
                });
        }

        /// <summary>
        /// Contract each dialog panel implements so that one load can update several panels in the
        /// same way.
        /// </summary>
        public interface IPanel
        {
            void FillRepositories(List<string> repositories);
            void FocusRepository();
            void SelectLastUsedRepository();
            void ShowError(string error);
            void HideValidationLabel();
        }

        static void FillRepositories(List<string> repositories, IPanel[] panels)
        {
            foreach (IPanel panel in panels)
            {
                panel.FillRepositories(repositories);
            }
        }

        static void FocusRepository(IPanel[] panels)
        {
            foreach (IPanel panel in panels)
            {
                panel.FocusRepository();
            }
        }

        static void SelectLastUsedRepositories(IPanel[] panels)
        {
            foreach (IPanel panel in panels)
            {
                panel.SelectLastUsedRepository();
            }
        }

        static void ShowError(string error, IPanel[] panels)
        {
            foreach (IPanel panel in panels)
            {
                panel.ShowError(error);
            }
        }

        static void HideValidationLabel(IPanel[] panels)
        {
            foreach (IPanel panel in panels)
            {
                panel.HideValidationLabel();
            }
        }

        /// <summary>
        /// Each repository is turned into its spec string and the list is sorted with the default
        /// string comparer, which is culture-sensitive. Called on the background thread.
        /// </summary>
        static List<string> GetSortedRepositories(string cloudServer)
        {
            IList repInfoList = string.IsNullOrEmpty(cloudServer) ?
                Plastic.API.GetAllRepositories(true) :
                Plastic.API.GetAllRepositories(cloudServer, true);

            List<string> repositories = new List<string>(repInfoList.Count);

            foreach (RepositoryInfo repInfo in repInfoList)
                repositories.Add(repInfo.GetRepSpec().ToString());

            repositories.Sort();
            return repositories;
        }
    }
}
