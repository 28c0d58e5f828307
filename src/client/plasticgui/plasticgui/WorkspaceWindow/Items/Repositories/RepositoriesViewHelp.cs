/*
 * Chooses which help the repositories view shows: general repository help for a regular server, or
 * cloud help that names the organization derived from the cloud server.
 */
using Codice.Client.Common;

using PlasticGui.Configuration.CloudEdition;
using PlasticGui.Help;

namespace PlasticGui.WorkspaceWindow.Home.Repositories
{
    public class RepositoriesViewHelp
    {
        public static void Show(
            GuiHelp guiHelp,
            ShowHelp.IHelpPanel helpPanel,
            string filterText,
            int unfilteredReposCount,
            string cloudServer,
            bool isCloud,
            bool bFromHelpButton)
        {
            if (!isCloud)
            {
                ShowHelp.ForRepositories(
                    guiHelp, unfilteredReposCount, filterText, helpPanel, bFromHelpButton);
                return;
            }

            // Cloud help also receives the configured default server; cloudServer is used only to
            // derive the organization name.
            ShowHelp.ForCloud(
                guiHelp, unfilteredReposCount, filterText,
                ClientConfig.Get().GetDefaultServer(),
                CloudOrganizationName.GetFromCloudServer(cloudServer),
                helpPanel, bFromHelpButton);
        }
    }
}
