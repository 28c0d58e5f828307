/*
 * Starts the process named by GetProcessName.ForGluon with the given arguments.
 */
using Codice.Client.BaseCommands;

namespace PlasticGui
{
    public static class LaunchGluon
    {
        public static void WithArgs(string args)
        {
            ProcessExecutor.Execute(GetProcessName.ForGluon(), args, false, false);
        }
    }
}
