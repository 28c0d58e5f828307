/*
 * Fetches the welcome page URL for a cloud server in the background. It then either opens the URL
 * in a browser or just sends a GET request to it. Failures are only logged and nothing is shown to
 * the user.
 */
using Codice.Client.Common.Threading;
using Codice.Client.Common.WebApi;

using Codice.Client.Common;
using Codice.LogWrapper;
using Codice.Utils;
using Codice.Client.Common.WebApi.Responses;
using System.Net.Http;
using System;

namespace PlasticGui.Configuration.CloudEdition.Welcome
{
    public static class GetWelcomePage
    {
        /// <summary>
        /// Logger for the failures this class records instead of displaying them.
        /// </summary>
        static readonly ILog mLog = LogManager.GetLogger("GetWelcomePage");

        public static void Run(
            IPlasticWebRestApi restApi,
            string cloudServer,
            bool openBrowser = true)
        {
            WelcomePageResponse welcomePageResponse = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    welcomePageResponse = restApi.GetWelcomePage(cloudServer);
                },
                /*afterOperationDelegate*/ async delegate
                {
                    try
                    {
                        // A failed fetch is ignored silently, and not even logged.
                        if (waiter.Exception != null)
                            return;

                        if (welcomePageResponse.Error != null)
                        {
                            mLog.ErrorFormat("Response error: {0}.", welcomePageResponse.Error.Message);
                            return;
                        }

                        if (openBrowser)
                        {
                            OpenBrowser.TryOpen(welcomePageResponse.Url);
                            return;
                        }
                        
                        // When openBrowser is false, the page is requested without a browser and
                        // the response is discarded.
                        using (HttpClient httpClient = new HttpClient())
                        {
                            using (var request = new HttpRequestMessage(HttpMethod.Get,
                                new Uri(welcomePageResponse.Url)))
                            {
                                await httpClient.SendAsync(request);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        mLog.ErrorFormat("Error getting WelcomePage: {0}", e.Message);
                        mLog.Debug(e.StackTrace);
                    }
                }
            );
        }
    }
}
