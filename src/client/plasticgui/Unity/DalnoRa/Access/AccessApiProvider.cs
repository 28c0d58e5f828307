/*
 * Sends user invitations for a project to a remote access service. InviteUsers first asks the
 * token provider for a service token, then runs the blocking HTTP call through a ThreadWaiter and
 * hands the outcome to the caller's callback. Every failure path reports through that same
 * callback, as an InviteUsersResponse carrying ErrorMessage. The HttpClient is created lazily on
 * the first request and then reused, unless SetHttpClientForTesting supplied one beforehand.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

using Newtonsoft.Json;

using Codice.Client.Common.Threading;
using Codice.LogWrapper;
using Codice.Utils;

namespace PlasticGui.DalnoRa.Access
{
    internal class AccessApiProvider : IAccessApiProvider
    {
        internal AccessApiProvider(IDalnoRaTokenProvider tokenProvider)
        {
            mTokenProvider = tokenProvider;
        }

        internal void SetHttpClientForTesting(HttpClient httpClient)
        {
            mHttpClient = httpClient;
        }

        void IAccessApiProvider.InviteUsers(
            string projectId, string[] emails, string role, Action<InviteUsersResponse> onInviteUsersResponseAction)
        {
            mTokenProvider.ExecuteForServiceToken(serviceToken =>
            {
                // An empty or missing token reports an error right away, inside the token
                // callback, without sending any request.
                if (string.IsNullOrEmpty(serviceToken))
                {
                    onInviteUsersResponseAction(InviteUsersResponse.FromError(
                        PlasticLocalization.GetString(PlasticLocalization.Name.InviteServiceErrorNoServiceToken)));
                    return;
                }

                InviteUsersResponse response = null;
                // The request runs in the waiter's first delegate and the callback in its second.
                // response is captured by the first delegate so the second can pass it on.
                IThreadWaiter waiter = ThreadWaiter.GetWaiter(50);
                waiter.Execute(
                    () => { response = InviteUsers(projectId, emails, role, serviceToken); },
                    () => { onInviteUsersResponseAction(response); });
            });
        }

        InviteUsersResponse InviteUsers(
            string projectId, string[] emails, string role, string serviceToken)
        {
            try
            {
                // The endpoint is the INVITE_USERS_ENDPOINT template with the project id filled
                // into its placeholder, passed through DalnoRaServicesAddress.For.
                string endpoint = DalnoRaServicesAddress.For(string.Format(INVITE_USERS_ENDPOINT, projectId));
                InviteUsersRequest payload = new InviteUsersRequest { Emails = emails, Role = role };
                string payloadText = JsonConvert.SerializeObject(payload);
                HttpRequestMessage request = CreatePostRequest(endpoint, serviceToken, payloadText);

                // Created once with the 5-second timeout and kept for later calls.
                if (mHttpClient == null)
                    mHttpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(INVITE_USERS_TIMEOUT_SECONDS) };

                HttpResponseMessage response = mHttpClient.SendAsync(request).Result;
                return ReadInviteUsersResponse(response);
            }
            catch (Exception e)
            {
                // Network errors, timeouts, bad JSON and empty responses all end here. The log
                // keeps the detail, while the caller sees only a generic localized message.
                mLog.ErrorFormat("Invite users request failed for project '{0}': {1}", projectId, e.Message);
                return InviteUsersResponse.FromError(
                    PlasticLocalization.GetString(PlasticLocalization.Name.InviteServiceErrorRequestFailed));
            }
        }

        static InviteUsersResponse ReadInviteUsersResponse(HttpResponseMessage response)
        {
            string responseData = response.Content.ReadAsStringAsync().Result;
            InviteUsersResponse result = JsonConvert.DeserializeObject<InviteUsersResponse>(responseData);
            // A body that parses but fills none of the four lists counts as a failure. The raw
            // body becomes the exception message, so it reaches the log.
            if (IsEmptyResponse(result))
                throw new Exception(responseData);

            return result;
        }

        static bool IsEmptyResponse(InviteUsersResponse response)
        {
            return (response.InvitedUsers == null || response.InvitedUsers.Length == 0)
                && (response.EmailsWithoutUnityId == null || response.EmailsWithoutUnityId.Length == 0)
                && (response.ExistingUserEmails == null || response.ExistingUserEmails.Length == 0)
                && (response.FailedInviteEmails == null || response.FailedInviteEmails.Length == 0);
        }

        static HttpRequestMessage CreatePostRequest(
            string endpoint, string serviceToken, string payload)
        {
            HttpRequestMessage result = new HttpRequestMessage(HttpMethod.Post, endpoint);
            // Adds Bearer authorization with the service token and a UTF-8 JSON body.
            result.Headers.Add("Authorization", string.Format("Bearer {0}", serviceToken));
            result.Content = new StringContent(payload, Encoding.UTF8, "application/json");
            return result;
        }

        HttpClient mHttpClient;
        readonly IDalnoRaTokenProvider mTokenProvider;

        const string INVITE_USERS_ENDPOINT = "https://services.unity.com/api/access/legacy/v1/projects/{0}/user-invites";
        const int INVITE_USERS_TIMEOUT_SECONDS = 5;

        static readonly ILog mLog = LogManager.GetLogger("AccessApiProvider");
    }
}
