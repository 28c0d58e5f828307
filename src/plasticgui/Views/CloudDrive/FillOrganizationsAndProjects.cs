/*
 * Loads the organizations that the Cloud Edition default user can reach, and, for Unity
 * organizations, their project names; each list is reported through INotify after a thread waiter
 * finishes. Organizations arrive from the web REST API as cloud server names. They are turned into
 * display strings, split into Unity and other organizations, and returned with each group sorted
 * and the Unity group first. Exceptions go to the exception handler, while an error carried inside
 * the REST response is shown through the progress controls' error display.
 */
using System.Collections.Generic;
using System.Linq;

using PlasticGui;
using Codice.Client.Common;
using Codice.Client.Common.WebApi;
using Codice.Client.Common.WebApi.Responses;
using Codice.Client.Common.Threading;
using Codice.CM.Common;
using PlasticGui.WorkspaceWindow.CloudEdition.Organizations;

namespace PlasticGui.CloudDrive.Workspaces
{
    public class FillOrganizationsAndProjects
    {
        public interface INotify
        {
            void OrganizationsRetrieved(List<string> organizations);
            void ProjectsRetrieved(List<string> projects);
        }

        public static void LoadOrganizations(
            IPlasticWebRestApi restApi,
            IPlasticAPI plasticApi,
            IProgressControls progressControls,
            INotify notify)
        {
            progressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.GettingOrganizations));

            OrganizationsResponse organizationsResponse = null;
            List<string> resolvedOrganizations = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    organizationsResponse = restApi.GetCloudServers(
                        CmConnection.Get().BuildWebApiTokenForCloudEditionDefaultUser());

                    // An error in the response stops the work before organizations are resolved,
                    // leaving resolvedOrganizations null; the after-operation delegate then checks
                    // the same error and shows it instead of notifying.
                    if (organizationsResponse.Error != null)
                        return;

                    resolvedOrganizations = GetOrganizations(plasticApi, organizationsResponse);
                },
                /*afterOperationDelegate*/ delegate
                {
                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // Must come after the exception check, because organizationsResponse is still
                    // null if GetCloudServers threw.
                    if (organizationsResponse.Error != null)
                    {
                        progressControls.ShowError(organizationsResponse.Error.Message);
                        return;
                    }

                    notify.OrganizationsRetrieved(resolvedOrganizations);
                });
        }

        public static void LoadProjects(
            string organization,
            IPlasticAPI plasticApi,
            IProgressControls progressControls,
            INotify notify)
        {
            // Projects are loaded only for Unity organizations; for any other organization the
            // callback receives an empty list at once, with no progress shown and no background
            // work.
            if (!CloudServer.IsUnityOrganization(organization))
            {
                notify.ProjectsRetrieved(new List<string>());
                return;
            }

            progressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.GettingProjects));

            List<string> projects = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    projects = GetProjectNames.FromOrganization(plasticApi, organization);
                },
                /*afterOperationDelegate*/ delegate
                {
                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    notify.ProjectsRetrieved(projects);
                });
        }

        /// <summary>
        /// Before building the list, it updates the stored cloud organization slugs from the
        /// response as a side effect.
        /// </summary>
        public static List<string> GetOrganizations(
            IPlasticAPI plasticApi,
            OrganizationsResponse organizationsResponse)
        {
            UpdateCloudOrganizationSlugs.For(plasticApi, organizationsResponse);

            List<string> unityOrganizations;
            List<string> cloudOrganizations;
            GetClassifiedOrganizations(
                organizationsResponse.CloudServers,
                out unityOrganizations,
                out cloudOrganizations);

            // Each group is sorted on its own and then concatenated, so Unity ["zeta"] and cloud
            // ["alpha"] give ["zeta", "alpha"]: Unity names stay first even when a cloud name
            // sorts earlier.
            unityOrganizations.Sort();
            cloudOrganizations.Sort();

            return unityOrganizations.Concat(cloudOrganizations).ToList();
        }

        static void GetClassifiedOrganizations(
            List<string> cloudServers,
            out List<string> unityOrganizations,
            out List<string> cloudOrganizations)
        {
            unityOrganizations = new List<string>();
            cloudOrganizations = new List<string>();

            foreach (string cloudServer in cloudServers)
            {
                // The display string, not the raw server name, is both classified and returned.
                string organization = ResolveServer.ToDisplayString(cloudServer);

                // Picks the target list by reference, so the single Add below fills whichever
                // group matched.
                List<string> cloudServerList =
                    CloudServer.IsUnityOrganization(organization) ?
                    unityOrganizations : cloudOrganizations;

                cloudServerList.Add(organization);
            }
        }
    }
}
