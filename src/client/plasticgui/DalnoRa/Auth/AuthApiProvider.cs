/*
 * Exchanges an access token for a service access token by posting it as JSON to a token exchange
 * endpoint and reading the token field from the JSON reply. The HTTP client is created lazily on
 * first use with a short timeout, unless a test injected one, and is reused afterwards. Any
 * failure is logged and turned into a null result.
 */
using System;
using System.Net.Http;
using Codice.LogWrapper;
using Newtonsoft.Json;

namespace PlasticGui.DalnoRa.Auth
{
    internal class AuthApiProvider : IAuthApiProvider
    {
        /// <summary>
        /// Replaces the client used for later exchanges; when set before the first call, no default
        /// client is created.
        /// </summary>
        internal void SetHttpClientForTesting(HttpClient httpClient)
        {
            mHttpClient = httpClient;
        }

        /// <summary>
        /// Blocks the caller on Result for both the send and the body read. Returns null when any
        /// step throws, including JSON parsing, and a reply without a token field also yields null.
        /// </summary>
        string IAuthApiProvider.ExchangeServiceAccessToken(string genesisAccessToken)
        {
            try
            {
                // The request body is {"token": <input token>}, with the field name taken from the
                // lowercase member.
                TokenExchangeRequest requestData = new TokenExchangeRequest
                {
                    token = genesisAccessToken
                };

                string requestJson = JsonConvert.SerializeObject(requestData);

                HttpRequestMessage request = new HttpRequestMessage(
                    HttpMethod.Post, DalnoRaServicesAddress.For(TOKEN_EXCHANGE_ENDPOINT))
                {
                    Content = new StringContent(requestJson, System.Text.Encoding.UTF8, "application/json")
                };

                // Created once with a 5 second timeout and kept in the field for later calls.
                if (mHttpClient == null)
                    mHttpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(TOKEN_EXCHANGE_TIMEOUT_SECONDS) };
                
                HttpResponseMessage response = mHttpClient.SendAsync(request).Result;

                string responseJson = response.Content.ReadAsStringAsync().Result;
                TokenExchangeResponse tokenExchangeResponse =
                    JsonConvert.DeserializeObject<TokenExchangeResponse>(
                        responseJson);

                return tokenExchangeResponse.token;
            }
            catch (Exception ex)
            {
                mLog.ErrorFormat(
                    "Could not obtain a service access token: {0}",
                    ex.Message
                );
            }

            return null;
        }

        // Request/Response structures
        private class TokenExchangeRequest
        {
            public string token;
        }

        private class TokenExchangeResponse
        {
            public string token;
        }

        const string TOKEN_EXCHANGE_ENDPOINT =
            "https://services.gateway.example/api/auth/v1/genesis-token-exchange/gateway";

        const int TOKEN_EXCHANGE_TIMEOUT_SECONDS = 5;

        HttpClient mHttpClient;

        static readonly ILog mLog = LogManager.GetLogger("AuthApiProvider");
    }
}
