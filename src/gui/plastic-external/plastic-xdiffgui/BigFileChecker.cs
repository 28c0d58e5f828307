/*
 * Decides whether a file counts as big by comparing its size with a limit read from
 * mergetool.conf. The limit defaults to 2097152 bytes.
 */
using Codice.CM.Client.Differences;
using Codice.LogWrapper;

using Codice.Utils;
using System;

namespace XDiffGui
{
    public class BigFileChecker : IBigFileChecker
    {
        // By default 2 MB
        const long BIG_FILE_DEFAULT_SIZE = 2097152L;
        /// <summary>
        /// The extension is ignored. A size equal to the limit is not big, because the test is
        /// strictly greater.
        /// </summary>
        bool IBigFileChecker.IsBigFile(string extension, long size)
        {
            // The logged time covers only reading the limit from the configuration.
            int iStartTime = Environment.TickCount;
            long iBigFileSize = GetBigFileSizeFromConfig();

            mLog.DebugFormat("IsBigFile time {0} ms",
                Environment.TickCount - iStartTime);

            return size > iBigFileSize;
        }

        static long GetBigFileSizeFromConfig()
        {
            return ConfigurationManager.GetLong("mergetool.conf", "big_file_size", BIG_FILE_DEFAULT_SIZE);
        }

        static readonly ILog mLog = LogManager.GetLogger("BigFileChecker");
    }
}
