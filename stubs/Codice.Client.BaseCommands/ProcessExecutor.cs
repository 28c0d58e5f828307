// Stand-in for ProcessExecutor of the client core (Codice.Client.BaseCommands): starts a program.
using System.Diagnostics;

namespace Codice.Client.BaseCommands
{
    public static class ProcessExecutor
    {
        public static Process Execute(string program, string args, bool bWaitForExit, bool bHidden)
        {
            ProcessStartInfo info = new ProcessStartInfo(program, args);
            info.UseShellExecute = false;
            info.CreateNoWindow = bHidden;

            Process process = Process.Start(info);

            if (bWaitForExit)
                process.WaitForExit();

            return process;
        }
    }
}
