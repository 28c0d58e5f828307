/*
 * Contract with one call that hands over a CloudServerInfo and two
 * CloudOrganizationHelpActionsResponse help actions, named subscription and contact.
 */
using Codice.Client.Common.WebApi.Responses;

namespace PlasticGui.WorkspaceWindow.NotificationBar
{
    public interface INotificationBar
    {
        void SetActions(
            CloudServerInfo cloudServerInfo,
            CloudOrganizationHelpActionsResponse.HelpAction subscription,
            CloudOrganizationHelpActionsResponse.HelpAction contact);
    }
}
