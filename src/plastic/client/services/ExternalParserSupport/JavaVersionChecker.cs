/*
 * Checks whether a Java executable meets a minimum version. Supports runs it with -version, waits
 * up to five seconds for it to exit, collects its standard error text and hands that to
 * JavaVersionParser. A failed start, a timeout or any exception is logged and reported as
 * ProcessError instead of being rethrown.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

using Codice.LogWrapper;

namespace Codice.CM.SemanticMerge
{
    internal static class JavaVersionChecker
    {
        internal enum VersionCheckResult
        {
            Yes,
            No,
            ProcessError
        }

        /// <summary>
        /// Example: output with "1.8.0_292" parses to 8, so a requirement of 11 gives No. Output
        /// with no version parses to -1, which gives No for any positive requirement rather than
        /// ProcessError.
        /// </summary>
        internal static VersionCheckResult Supports(
            string javaExe,
            int requiredVersion)
        {
            string javaVersionOutput = RunJavaVersion(javaExe);

            if (javaVersionOutput == null)
                return VersionCheckResult.ProcessError;

            mLog.DebugFormat(
                "Got the following output when running 'java -version':{0}{1}",
                Environment.NewLine,
                javaVersionOutput);

            return JavaVersionParser.ParseVersion(javaVersionOutput) < requiredVersion ?
                VersionCheckResult.No :
                VersionCheckResult.Yes;
        }

        static string RunJavaVersion(string javaExe)
        {
            Process process = ProcessBuilder.Build(
                javaExe, ".", "-version");

            try
            {
                process.Start();

                // On timeout the process is killed, so a hung JVM is not left running.
                if (!WaitUntilProcessExit(process))
                {
                    process.Kill();
                    mLog.WarnFormat("Unable to retrieve the JVM version: java -version didn't exit after {0} seconds.", WAIT_TIME_SECONDS); 
                    return null;
                }

                // java -version prints its banner to standard error, not to standard output.
                return GetJavaVersionString(process.StandardError);
            }
            catch (Exception ex)
            {
                mLog.ErrorFormat("Unable to run java -version: {0}",
                    ex.Message);
                return null;
            }
        }

        static bool WaitUntilProcessExit(Process process)
        {
            int milliCurrent = Environment.TickCount;

            while (!process.HasExited)
            {
                // TickCount is in milliseconds, so the limit is 5 * 1000 = 5000 ms; polling every
                // 100 ms means an exit may be noticed up to about 100 ms late.
                if (Environment.TickCount - milliCurrent > WAIT_TIME_SECONDS * 1000)
                    return false;

                System.Threading.Thread.Sleep(100);
            }

            return true;
        }

        static string GetJavaVersionString(StreamReader outputStream)
        {
            StringBuilder outputStringBuilder = new StringBuilder();

            string output;
            // Lines are rejoined with AppendLine, which uses Environment.NewLine, the same
            // separator JavaVersionParser splits on.
            while ((output = outputStream.ReadLine()) != null)
            {
                outputStringBuilder.AppendLine(output);
            }

            return outputStringBuilder.ToString();
        }

        const int WAIT_TIME_SECONDS = 5;
        static readonly ILog mLog = LogManager.GetLogger("JavaVersionChecker");
    }
}
