/*
 * Invites users by email to a project with a role, reporting the response through a callback.
 */
using System;

namespace PlasticGui.DalnoRa.Access
{
    public interface IAccessApiProvider
    {
        void InviteUsers(
            string projectId, string[] emails, string role, Action<InviteUsersResponse> onInviteUsersResponseAction);
    }
}
