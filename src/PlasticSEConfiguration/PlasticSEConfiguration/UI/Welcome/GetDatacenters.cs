/*
 * Fetches the list of available datacenters on a background thread. Callers get the list and the
 * index of the default one, or the server's error message.
 */
using System.Collections.Generic;

using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.Client.Common.WebApi;
using Codice.Client.Common.WebApi.Responses;

namespace PlasticGui.Configuration.CloudEdition.Welcome
{
    public static class GetDatacenters
    {
        public interface INotify
        {
            /// <summary>
            /// defaultDatacenter is the index into datacenters that the server marks as default.
            /// </summary>
            void Success(List<AvailableRegion> datacenters, int defaultDatacenter);
            void Error(string message);
        }

        public static void Run(
            IPlasticWebRestApi restApi,
            IProgressControls progressControls,
            INotify notify)
        {
            string message = PlasticLocalization.GetString(PlasticLocalization.Name.GettingDatacenters);
            progressControls.ShowProgress(message);

            AvailableRegionsResponse datacentersResponse = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    datacentersResponse = restApi.GetDatacenters();
                },
                /*afterOperationDelegate*/ delegate
                {
                    // Progress is hidden before any outcome is handled, so the UI is never left
                    // busy.
                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // A response error goes to notify.Error. A thrown exception goes to the
                    // generic exception display instead.
                    if (datacentersResponse.Error != null)
                    {
                        notify.Error(datacentersResponse.Error.Message);
                        return;
                    }

                    notify.Success(datacentersResponse.RegionDetails, datacentersResponse.DefaultRegionIndex);
                }
            );
        }
    }
}
