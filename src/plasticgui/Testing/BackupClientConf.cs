/*
 * Test helper that moves an existing client.conf aside to client.conf.bak so tests run without it.
 * Nothing happens when the client is not configured, and failures are logged rather than thrown.
 */
using System;
using System.IO;

using Codice.Client.Common;
using Codice.LogWrapper;
using Codice.Utils;

namespace PlasticGui.Testing
{
    public static class BackupClientConf
    {
        public static void RenameClientConfForTesting()
        {
            if (!ClientConfig.IsConfigured())
                return;

            string clientConfPath = ConfigFileLocation.GetConfigFilePath("client.conf");

            mLog.InfoFormat(
                "About to rename {0} to {1} for testing purpouses.",
                 clientConfPath, clientConfPath + ".bak");

            try
            {
                string bakPath = clientConfPath + ".bak";

                // File.Move does not overwrite an existing target, so an older backup is removed
                // first.
                if (File.Exists(bakPath))
                    File.Delete(bakPath);

                File.Move(clientConfPath, bakPath);
            }
            catch (Exception ex)
            {
                mLog.ErrorFormat(
                    "Unable to rename {0} with .bak prefix: {1}",
                    clientConfPath, ex.Message);
                mLog.Debug(ex.StackTrace);
            }
        }

        static readonly ILog mLog = LogManager.GetLogger("BackupClientConf");
    }
}
