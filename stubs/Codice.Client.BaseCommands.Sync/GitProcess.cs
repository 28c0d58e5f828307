// Stand-in for the client core's Git access (Codice.Client.BaseCommands.Sync): runs the machine's git
// command line, never asking for credentials.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;

using Codice.Foreign;

namespace Codice.Client.BaseCommands.Sync
{
    /// <summary>
    /// Execute passes each argument as its own git argument after -C folder, lets caller variables
    /// override, and reads stderr asynchronously while copying stdout so neither pipe fills;
    /// RunBytes throws on nonzero exit, a credentials exception when stderr says "Authentication
    /// failed".
    /// </summary>
    internal static class GitProcess
    {
        internal static string Run(string folder, params string[] args)
        {
            return Encoding.UTF8.GetString(RunBytes(folder, null, args));
        }

        internal static string Run(string folder, Dictionary<string, string> environment, params string[] args)
        {
            return Encoding.UTF8.GetString(RunBytes(folder, environment, args));
        }

        internal static byte[] RunBytes(string folder, Dictionary<string, string> environment, params string[] args)
        {
            int exitCode;
            string error;
            byte[] output = Execute(folder, environment, args, out exitCode, out error);

            if (exitCode == 0)
                return output;

            if (error.Contains("Authentication failed"))
                throw new ForeignSCMInvalidCredentialsException(error.Trim());

            throw new InvalidOperationException(error.Trim());
        }

        internal static byte[] Execute(
            string folder, Dictionary<string, string> environment, string[] args,
            out int exitCode, out string error)
        {
            ProcessStartInfo info = new ProcessStartInfo("git");
            if (folder != null)
            {
                info.ArgumentList.Add("-C");
                info.ArgumentList.Add(folder);
            }
            foreach (string arg in args)
                info.ArgumentList.Add(arg);

            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            info.UseShellExecute = false;
            info.Environment["GIT_TERMINAL_PROMPT"] = "0";
            if (environment != null)
            {
                foreach (KeyValuePair<string, string> variable in environment)
                    info.Environment[variable.Key] = variable.Value;
            }

            using (Process process = Process.Start(info))
            {
                Task<string> errorReader = process.StandardError.ReadToEndAsync();
                MemoryStream output = new MemoryStream();
                process.StandardOutput.BaseStream.CopyTo(output);
                process.WaitForExit();

                exitCode = process.ExitCode;
                error = errorReader.Result;
                return output.ToArray();
            }
        }
    }
}
