/*
 * Reads and writes a per-server banner string in banner.conf, keyed by server name. Both
 * operations catch every exception, log its message as an error and its stack trace at debug
 * level, and never rethrow. A failed read therefore returns null, and a failed save is visible
 * only in the log.
 */
using System;

using Codice.Utils;
using Codice.LogWrapper;

namespace PlasticGui.Banner
{
    public static class BannerConfig
    {
        public static string GetForServer(string server)
        {
            try
            {
                return ConfigurationManager.GetEntry(
                    PlasticBannerConfigFile,
                    server);
            }
            catch (Exception ex)
            {
                mLog.ErrorFormat(
                    "Error getting banner config for server \"{0}\": {1}",
                    server,
                    ex.Message);
                mLog.DebugFormat(
                    "Stack trace:{0}{1}",
                    Environment.NewLine,
                    ex.StackTrace);
            }

            // Reached only after an exception, so callers receive null for a failed read.
            return null;
        }

        public static void SaveForServer(
            string server,
            string bannerContent)
        {
            try
            {
                ConfigurationManager.SetEntry(
                    PlasticBannerConfigFile,
                    server,
                    bannerContent);

                // The file is saved after every single entry change rather than in batches.
                ConfigurationManager.Save(PlasticBannerConfigFile);
            }
            catch (Exception ex)
            {
                mLog.ErrorFormat(
                    "Error saving banner config for server \"{0}\": {1}",
                    server,
                    ex.Message);
                mLog.DebugFormat(
                    "Stack trace:{0}{1}",
                    Environment.NewLine,
                    ex.StackTrace);
            }
        }

        static readonly ILog mLog = LogManager.GetLogger("BannerConfig");
        const string PlasticBannerConfigFile = "banner.conf";
    }
}
