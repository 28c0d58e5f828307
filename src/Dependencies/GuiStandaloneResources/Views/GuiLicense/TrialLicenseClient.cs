/*
 * Fetches trial-license data over HTTP through one WebClient that lives as long as the instance.
 * The constructor resolves a base URL, taken from the configured file when that yields a non-empty
 * value and otherwise from the built-in default, and appends two format patterns to it.
 * IsExistingSession and GetTrialLicense fill those patterns and parse the plain-text reply.
 * Dispose the instance to release the WebClient.
 */
using System;
using System.IO;
using System.Net;

using Codice.Utils;

namespace WindowsGui.View.License
{
    public class TrialLicenseClient : IDisposable
    {
        public TrialLicenseClient()
        {
            mWebClient = new WebClient();

            string endpointUri = GetEndpointBaseUri();
            // Example: with sessionId "abc" and edition "team", the license pattern formats to the
            // base URL followed by /license/abc/team.
            mLicenseEndpointUri = endpointUri + LICENSE_PATTERN;
            mSessionEndpointUri = endpointUri + SESSION_PATTERN;
        }

        public bool IsExistingSession(string sessionId)
        {
            string jsonResponse = mWebClient.DownloadString(
                string.Format(mSessionEndpointUri, sessionId));

            return ParseSessionResponse(jsonResponse);
        }

        public byte[] GetTrialLicense(string sessionId, string edition)
        {
            try
            {
                string jsonResponse = mWebClient.DownloadString(
                    string.Format(mLicenseEndpointUri, sessionId, edition));

                return ParseLicenseResponse(jsonResponse);
            }
            catch (WebException ex)
            {
                // On 404 or 403, the server's response body becomes the message of a new Exception
                // that wraps the original. Any other WebException is rethrown with `throw;`, which
                // keeps its stack trace.
                Exception clientEx = BuildClientException(ex);

                if (clientEx != null)
                    throw clientEx;

                throw;
            }
        }

        public void Dispose()
        {
            mWebClient.Dispose();
        }

        string GetEndpointBaseUri()
        {
            string urlFromFile = URLUtils.GetUrlFromConfigFile(
                TRIAL_LICENSE_SERVICE_FILE);

            if (string.IsNullOrEmpty(urlFromFile))
                return DEFAULT_TRIAL_LICENSE_SERVICE_URL;

            return urlFromFile;
        }

        byte[] ParseLicenseResponse(string responseText)
        {
            // Trim removes surrounding JSON quotes. An empty reply decodes to an empty array,
            // which is returned as null. Text that is not Base64 makes FromBase64String throw
            // FormatException, which GetTrialLicense does not catch.
            byte[] license = Convert.FromBase64String(responseText.Trim('"'));

            return license.Length == 0 ? null : license;
        }

        bool ParseSessionResponse(string responseText)
        {
            bool isValidSession;

            // Any reply bool.TryParse rejects, including a JSON-quoted "\"true\"", counts as an
            // inactive session.
            if (!bool.TryParse(responseText, out isValidSession))
                return false;

            return isValidSession;
        }

        bool IsSupportedErrorStatusCode(WebException ex)
        {
            HttpWebResponse response = ex.Response as HttpWebResponse;
            if (response == null)
                return false;

            HttpStatusCode status = response.StatusCode;
            return status == HttpStatusCode.NotFound ||
                status == HttpStatusCode.Forbidden;
        }

        Exception BuildClientException(WebException ex)
        {
            if (!IsSupportedErrorStatusCode(ex))
                return null;

            try
            {
                // If the body cannot be read, null is returned, so GetTrialLicense rethrows the
                // original WebException.
                using (StreamReader sr = new StreamReader(ex.Response.GetResponseStream()))
                {
                    return new Exception(sr.ReadToEnd(), ex);
                }
            }
            catch
            {
                return null;
            }
        }

        readonly WebClient mWebClient;
        readonly string mLicenseEndpointUri;
        readonly string mSessionEndpointUri;

        const string TRIAL_LICENSE_SERVICE_FILE = "triallicense.conf";

        const string LICENSE_PATTERN = "/license/{0}/{1}";
        const string SESSION_PATTERN = "/session/{0}/isactive";

        const string DEFAULT_TRIAL_LICENSE_SERVICE_URL =
            "http://www.trial-license-service.example/download/api";
    }
}
