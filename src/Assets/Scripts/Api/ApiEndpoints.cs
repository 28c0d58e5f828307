/*
 * Builds REST path templates for login and user-profile calls from a shared /api/v1 prefix and an
 * organization-scoped variant.
 */
namespace PlasticGui.Api
{
    internal static class ApiEndpoints
    {
        const string REST_API_PLATFORM_PREFIX = "/api/v1";
        /// <summary>
        /// Expands to /api/v1/organizations/{0}, so slot {0} holds the organization in every
        /// WithOrganizations path.
        /// </summary>
        const string REST_API_PLATFORM_WITH_ORGANIZATIONS_PREFIX =
            REST_API_PLATFORM_PREFIX + "/organizations/{0}";

        internal static class Login
        {
            internal const string AccessToken =
                REST_API_PLATFORM_PREFIX + "/login/accesstoken";

            internal const string AccessTokenWithOrganizations =
                REST_API_PLATFORM_WITH_ORGANIZATIONS_PREFIX + "/login/accesstoken";
        }

        internal static class Users
        {
            internal const string GetProfileTemplate =
                REST_API_PLATFORM_PREFIX + "/users/profiletemplate";

            internal const string GetProfileTemplateWithOrganizations =
                REST_API_PLATFORM_WITH_ORGANIZATIONS_PREFIX + "/users/profiletemplate";

            internal const string GetUserProfile =
                REST_API_PLATFORM_PREFIX + "/users/{0}/profile";

            /// <summary>
            /// Because the organization prefix takes {0}, the users slot moves to {1}:
            /// /api/v1/organizations/{0}/users/{1}/profile.
            /// </summary>
            internal const string GetUserProfileWithOrganizations =
                REST_API_PLATFORM_WITH_ORGANIZATIONS_PREFIX + "/users/{1}/profile";

            /// <summary>
            /// Same template text as GetUserProfile; the two constants differ only in name.
            /// </summary>
            internal const string PatchUserProfile =
                REST_API_PLATFORM_PREFIX + "/users/{0}/profile";

            internal const string PatchUserProfileWithOrganizations =
                REST_API_PLATFORM_WITH_ORGANIZATIONS_PREFIX + "/users/{1}/profile";
        }
    }
}
