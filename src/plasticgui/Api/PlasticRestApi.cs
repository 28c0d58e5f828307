/*
 * Calls a web server's REST API. A static login posts credentials and returns an access token; an
 * instance holding a base URL and bearer token reads the profile template and reads or patches a
 * user's profile. A given organization selects the organization-specific endpoint. Every request
 * goes through Send on one shared HttpClient, which throws on a non-success status.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using WebAdmin.WebApi.Controllers.Config;
using WebAdmin.WebApi.Controllers.Template;

namespace PlasticGui.Api
{
    public class PlasticRestApi
    {
        public static class Login
        {
            /// <summary>
            /// Credentials sent as the JSON body, with fields named user and password.
            /// </summary>
            public class Data
            {
                [JsonProperty("user")]
                public string User;

                [JsonProperty("password")]
                public string Password;
            }

            /// <summary>
            /// Posts the credentials without a bearer token and returns the accessToken field of
            /// the JSON reply; a null or empty organization selects the endpoint without
            /// organizations.
            /// </summary>
            public static string AccessToken(string webServerUrl, string organization, Data data)
            {
                Uri uri = string.IsNullOrEmpty(organization) ?
                    PlasticApiUris.GetFullUri(new Uri(webServerUrl), ApiEndpoints.Login.AccessToken) :
                    PlasticApiUris.GetFullUri(new Uri(webServerUrl),
                        ApiEndpoints.Login.AccessTokenWithOrganizations, organization);

                string response = Send(HttpMethod.Post, uri, null, JsonConvert.SerializeObject(data));

                return JObject.Parse(response).Value<string>("accessToken");
            }
        }

        /// <summary>
        /// The URL must be absolute or new Uri throws; the token goes with every call this instance
        /// makes.
        /// </summary>
        public PlasticRestApi(string webServerUrl, string bearerToken)
        {
            mBaseUri = new Uri(webServerUrl);
            mBearerToken = bearerToken;
        }

        public List<TemplateEntry> GetProfileTemplate(string organization)
        {
            Uri uri = string.IsNullOrEmpty(organization) ?
                PlasticApiUris.GetFullUri(mBaseUri, ApiEndpoints.Users.GetProfileTemplate) :
                PlasticApiUris.GetFullUri(mBaseUri,
                    ApiEndpoints.Users.GetProfileTemplateWithOrganizations, organization);

            // The reply body is read as a JSON list of template entries.
            return JsonConvert.DeserializeObject<List<TemplateEntry>>(
                Send(HttpMethod.Get, uri, mBearerToken, null));
        }

        public List<ConfigEntry> GetUserProfile(string organization, string user)
        {
            string response = Send(HttpMethod.Get,
                GetUserProfileUri(organization, user,
                    ApiEndpoints.Users.GetUserProfile,
                    ApiEndpoints.Users.GetUserProfileWithOrganizations),
                mBearerToken, null);

            // The reply must be a JSON object, which JsonConfig turns into config entries.
            return JsonConfig.ReadJsonObject(JObject.Parse(response));
        }

        public void PatchUserProfile(string organization, string user, List<ConfigEntry> profile)
        {
            // The profile is sent as compact JSON; the reply body is dropped, but a failure still
            // throws from Send.
            Send(HttpMethod.Patch,
                GetUserProfileUri(organization, user,
                    ApiEndpoints.Users.PatchUserProfile,
                    ApiEndpoints.Users.PatchUserProfileWithOrganizations),
                mBearerToken,
                JsonConfig.BuildJsonObject(profile).ToString(Formatting.None));
        }

        /// <summary>
        /// With an organization the endpoint takes organization and then user; without one, only
        /// the user.
        /// </summary>
        Uri GetUserProfileUri(
            string organization, string user, string endpoint, string endpointWithOrganizations)
        {
            return string.IsNullOrEmpty(organization) ?
                PlasticApiUris.GetFullUri(mBaseUri, endpoint, user) :
                PlasticApiUris.GetFullUri(mBaseUri, endpointWithOrganizations, organization, user);
        }

        static string Send(HttpMethod method, Uri uri, string bearerToken, string jsonBody)
        {
            using (HttpRequestMessage request = new HttpRequestMessage(method, uri))
            {
                // A null token sends no Authorization header, and a null body sends no content.
                if (bearerToken != null)
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", bearerToken);

                if (jsonBody != null)
                    request.Content = new StringContent(jsonBody, Encoding.UTF8, "application/json");

                // HttpClient.Send is synchronous, so the calling thread blocks until the reply
                // arrives.
                using (HttpResponseMessage response = mClient.Send(request))
                using (StreamReader reader = new StreamReader(response.Content.ReadAsStream()))
                {
                    string content = reader.ReadToEnd();

                    // The body is read before the status check so that the exception can carry the
                    // server's text, falling back to the reason phrase when the body is empty.
                    if (!response.IsSuccessStatusCode)
                        throw new Exception(string.IsNullOrEmpty(content) ?
                            response.ReasonPhrase : content);

                    return content;
                }
            }
        }

        readonly Uri mBaseUri;
        readonly string mBearerToken;

        /// <summary>
        /// One client is shared by all instances and calls rather than created for each request.
        /// </summary>
        static readonly HttpClient mClient = new HttpClient();
    }
}
