/*
 * JSON body of an invite request, serialized with the lowercase names emails and role.
 */
using Newtonsoft.Json;

namespace PlasticGui.DalnoRa.Access
{
    internal class InviteUsersRequest
    {
        [JsonProperty("emails")]
        internal string[] Emails;

        [JsonProperty("role")]
        internal string Role;
    }
}
