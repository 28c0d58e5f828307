/*
 * Fetches the custom client message of the workspace's server on a thread waiter and passes it,
 * flattened to one line, to an IUpdateBanner callback. For cloud servers the callback is never
 * called. Each fetched message is stored through BannerConfig as a cache. When the fetch throws,
 * the cached value for that server is shown instead, so an unreachable on-premise server still
 * gets its last known banner.
 */
using Codice.Client.Common.Threading;
using Codice.CM.Common;

namespace PlasticGui.Banner
{
    public static class GetBannerContent
    {
        public interface IUpdateBanner
        {
            void ForContent(string bannerContent);
        }

        public static void ForWorkspace(
            WorkspaceInfo wkInfo,
            IUpdateBanner updateBanner)
        {
            RepositorySpec repSpec = Plastic.API.GetRepositorySpec(wkInfo);

            // Without a server there is nothing to query, and the callback is not called.
            if (repSpec?.Server == null)
                return;

            // Starts false, so if the cloud check itself throws, the after-operation delegate
            // returns without reading the cache or calling the callback.
            bool isOnPremise = false;

            string bannerContent = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    isOnPremise = !Plastic.API.IsCloud(repSpec.Server);
                    if (!isOnPremise)
                        return;

                    string result = Plastic.API.GetCustomClientMessage(repSpec.Server);
                    // Removes CR and LF without inserting a space, so "a\r\nb" becomes "ab"; a
                    // null message stays null through the null-conditional chain.
                    bannerContent = NormalizeOneLineString(result);

                    UpdateBannerContentCache(repSpec.Server, bannerContent);
                },
                /*afterOperationDelegate*/ delegate
                {
                    if (!isOnPremise)
                        return;

                    // On a fetch failure the cached banner for this server replaces the unset
                    // value; it may be null if nothing was ever saved.
                    if (waiter.Exception != null)
                        bannerContent = GetBannerContentFromCache(repSpec.Server);

                    // The callback can receive null, for example when the server returns no
                    // message.
                    updateBanner.ForContent(bannerContent);
                });
        }

        static string NormalizeOneLineString(string input)
        {
            return input
                ?.Replace("\r", "")
                .Replace("\n", "")
                .Trim();
        }

        static string GetBannerContentFromCache(string server)
        {
            return BannerConfig.GetForServer(server);
        }

        static void UpdateBannerContentCache(
            string server,
            string bannerContent)
        {
            BannerConfig.SaveForServer(server, bannerContent);
        }
    }
}
