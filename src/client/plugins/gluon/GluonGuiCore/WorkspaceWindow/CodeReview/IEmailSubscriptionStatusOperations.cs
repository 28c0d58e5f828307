/*
 * Subscribes or unsubscribes the current user for the review's email notifications.
 */
namespace PlasticGui.WorkspaceWindow.CodeReview
{
    public interface IEmailSubscriptionStatusOperations
    {
        void SubscribeCurrentUser();
        void UnsubscribeCurrentUser();
    }
}
