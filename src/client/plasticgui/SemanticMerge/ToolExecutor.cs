/*
 * Launches external tools from a command template. GetToolCommand substitutes the variables,
 * splits the text into a program and arguments with ToolCommandParser, and logs the result. The
 * process then runs either synchronously, returning its exit code, or asynchronously, with a
 * callback fired from the Exited event. Both paths share BuildProcess and StartExecution, and
 * StartExecution retries once with the program combined with the application path if the first
 * start throws.
 */
using System;
using System.Diagnostics;
using System.IO;

using Codice.LogWrapper;

namespace Codice.CM.SemanticMerge
{
    public static class ToolExecutor
    {
        /// <summary>
        /// The callback that Run invokes after the launched process exits.
        /// </summary>
        public delegate void Operation();

        public static int ExecuteToolWaitForExit(string tool, ToolVariables vars)
        {
            ToolCommand cmd = GetToolCommand(tool, vars);
            return RunWaitForExit(cmd.Program, cmd.Arguments);
        }

        public static void ExecuteTool(string tool, ToolVariables vars,
            Operation afterExitOperationDelegate)
        {
            ToolCommand cmd = GetToolCommand(tool, vars);
            Run(cmd.Program, cmd.Arguments, afterExitOperationDelegate);
        }

        /// <summary>
        /// Blocks until the tool exits. The finally block closes the process even when starting or
        /// waiting throws.
        /// </summary>
        static int RunWaitForExit(string program, string args)
        {
            Process p = BuildProcess(program, args);

            try
            {
                StartExecution(p, program);

                p.WaitForExit();
                return p.ExitCode;
            }
            finally
            {
                if (p != null)
                    p.Close();
            }
        }

        static void Run(
            string program, string args, Operation afterExitOperationDelegate)
        {
            Process p = BuildProcess(program, args);
            // Without EnableRaisingEvents, .NET never raises the Exited handler below.
            p.EnableRaisingEvents = true;

            // The callback runs before Close, so the process object is released only after the
            // caller's operation has finished.
            p.Exited += delegate(object sender, EventArgs e)
            {
                if (afterExitOperationDelegate != null)
                    afterExitOperationDelegate();

                p.Close();
            };

            // Starts the process only after the handler is attached, so an exit right after the
            // start still triggers the callback.
            StartExecution(p, program);
        }

        static Process BuildProcess(string program, string args)
        {
            Process p = new Process();

            p.StartInfo.FileName = program;
            p.StartInfo.Arguments = args;
            p.StartInfo.CreateNoWindow = false;
            return p;
        }

        static void StartExecution(Process p, string program)
        {
            try
            {
                p.Start();
            }
            catch (Exception)
            {
                // If starting the program doesn't work, maybe we added an
                // App dir variable to the tool command.
                // If so, we can try to combine it with the executable file name
                // and try to execute it from that location.
                p.StartInfo.FileName = Path.Combine(Config.GetAppPath(), program);
                // A second failure is not caught and goes back to the caller.
                p.Start();
            }
        }

        static ToolCommand GetToolCommand(string tool, ToolVariables vars)
        {
            string toolReplaced = tool;

            // With null vars, the template is parsed as it is.
            if (vars != null)
                toolReplaced = vars.ReplaceVars(toolReplaced);

            ToolCommand cmd = ToolCommandParser.GetToolCommand(toolReplaced);

            mLog.InfoFormat("About to execute external tool: {0} {1}", cmd.Program, cmd.Arguments);

            return cmd;
        }

        static readonly ILog mLog = LogManager.GetLogger("ToolExecutor");
    }
}
