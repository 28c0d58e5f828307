/*
 * Starts the process named by GetProcessName.ForPlasticX, passing --configure when no workspace is
 * given or --wk with the workspace's client path in quotes, so spaces stay inside one argument.
 */
using Codice.Client.BaseCommands;
using Codice.CM.Common;

namespace PlasticGui
{
    public static class LaunchPlasticX
    {
        public static void InWorkspace(WorkspaceInfo wkInfo)
        {
            if (wkInfo == null)
            {
                WithArgs("--configure");
                return;
            }

            WithArgs("--wk=\"" + wkInfo.ClientPath + "\"");
        }
        
        public static void WithArgs(string args)
        {
            ProcessExecutor.Execute(GetProcessName.ForPlasticX(), args, false, false);
        }
    }
}
