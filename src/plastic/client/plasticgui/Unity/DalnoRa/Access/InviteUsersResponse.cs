/*
 * Result of an invite call: either the four lists deserialized from the service's JSON, or only
 * ErrorMessage set through FromError, with every list left null.
 */
using Newtonsoft.Json;

namespace PlasticGui.DalnoRa.Access
{
    public class InviteUsersResponse
    {
        public class InvitedUser
        {
            [JsonProperty("email")]
            public string Email;

            [JsonProperty("genesisId")]
            public string GenesisId;
        }

        /// <summary>
        /// Set by FromError on every failure path of AccessApiProvider.
        /// </summary>
        public string ErrorMessage;

        [JsonProperty("invitedUsers")]
        public InvitedUser[] InvitedUsers;

        [JsonProperty("existingUserEmails")]
        public string[] ExistingUserEmails;

        [JsonProperty("emailsWithoutUnityId")]
        public string[] EmailsWithoutUnityId;

        [JsonProperty("failedInviteEmails")]
        public string[] FailedInviteEmails;

        public static InviteUsersResponse FromError(string errorMessage)
        {
            return new InviteUsersResponse { ErrorMessage = errorMessage };
        }
    }
}
