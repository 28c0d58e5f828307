/*
 * Builds a parser process that has not been started yet, with all three standard streams
 * redirected and no console window. The caller must start it and then talk to it through those
 * streams.
 */
using System.Diagnostics;

namespace Codice.CM.SemanticMerge
{
    internal static class ProcessBuilder
    {
        internal static Process Build(string cmd, string workingdir, string arguments)
        {
            Process process = new Process();

            process.StartInfo.FileName = cmd;
            process.StartInfo.WorkingDirectory = workingdir;
            process.StartInfo.Arguments = arguments;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardInput = true;
            process.StartInfo.RedirectStandardError = true;
            // Stream redirection in .NET requires UseShellExecute to be false.
            process.StartInfo.UseShellExecute = false;

            // Replaces any MONO_PATH value the child would inherit with an empty one.
            process.StartInfo.EnvironmentVariables["MONO_PATH"] = string.Empty;

            return process;
        }
    }
}
