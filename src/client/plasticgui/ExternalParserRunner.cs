/*
 * Starts an external parser as a long-lived child process in shell mode and sends it files to
 * parse over its standard input, one request per call. Init, or the first SendFileToParse,
 * launches the process and waits for it to create a flag file in the temp folder, which is how the
 * parser signals it is ready; only then are the process and its settings kept. SendFileToParse
 * writes three lines per request and reads one reply line, restarting the process first if it has
 * exited. End sends an "end" line and releases the process. All instances share one static lock,
 * so requests from every runner are serialized.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

using Codice.LogWrapper;

namespace Codice.CM.SemanticMerge
{
    public class ExternalParserRunner : IParserRunner
    {
        #region Constants

        /// <summary>
        /// Formatted with the parser's stderr text, or with FLAG_ERROR, when startup fails.
        /// </summary>
        const string DETAILED_EXECUTION_ERROR = "There was an error starting the parser: {0}";
        const string FLAG_ERROR =
            "The external parser didn't remove the .flag file after a reasonable amount of time.";
        const string EXTERNAL_PARSER_MISSING_ERROR =
            "The external parser couldn't be found. Please review the configured path.";
        #endregion

        /// <summary>
        /// Used whenever Init receives null, including the automatic start before the first
        /// request, when mRunnerInfo is still null.
        /// </summary>
        public void SetDefaultRunnerInfo(ParserRunnerInfo runnerInfo)
        {
            mDefaultRunnerInfo = runnerInfo;
        }

        /// <summary>
        /// Any result other than Ok, whether a missing executable or a parser that never signalled
        /// readiness, is thrown as ExternalParserException with the message built by Initialize.
        /// </summary>
        public void Init(ParserRunnerInfo runnerInfo)
        {
            ExecutionResult initResult = Initialize(
                (runnerInfo == null) ? mDefaultRunnerInfo : runnerInfo);

            if (initResult.Result == ExecutionResult.ResultType.Ok)
                return;

            throw new ExternalParserException(initResult.ErrorMessage);
        }

        public bool SendFileToParse(
            string codeFile, Encoding encoding, string descriptorFile)
        {
            string ret = null;

            // Keeps request and reply lines from different threads from interleaving on the shared
            // pipes; Monitor locks are reentrant, so the nested lock taken by Initialize during a
            // restart does not deadlock.
            lock (mLock)
            {
                EnsureProcessIsRunning(mCmdProc, mRunnerInfo);

                // Drops output left over from an earlier exchange so the ReadLine below reads the
                // reply to this request.
                mCmdProc.StandardOutput.DiscardBufferedData();

                // Each request is three lines: the source file path, the encoding's web name (for
                // example "utf-8"), and the path where the parser writes the descriptor.
                mCmdProc.StandardInput.WriteLine(codeFile);
                mCmdProc.StandardInput.WriteLine(encoding.WebName);
                mCmdProc.StandardInput.WriteLine(descriptorFile);
                mCmdProc.StandardInput.Flush();

                // Blocks until the parser writes a reply line; a closed stream returns null, which
                // counts as failure below.
                ret = mCmdProc.StandardOutput.ReadLine();
            }

            // Only the exact reply "OK" gives true; any other text or null gives false.
            return (ret == "OK") ? true : false;
        }

        /// <summary>
        /// Does nothing when no process was started.
        /// </summary>
        public void End()
        {
            if (mCmdProc == null)
                return;

            try
            {
                // An error while writing, for example when the process has already exited and the
                // pipe is closed, is printed to the console instead of thrown, so the process is
                // still waited on and released.
                mCmdProc.StandardInput.WriteLine("end");
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(
                    "!!!ExternalParser captured an exception while closing shell. {0} {1}",
                    ex.Message, ex.StackTrace);
            }

            if (mCmdProc == null)
                return;

            // Waits with no timeout, so this blocks until the parser process exits.
            mCmdProc.WaitForExit();

            mCmdProc.Close();
            // Clearing the field makes the next request start a new process through
            // EnsureProcessIsRunning.
            mCmdProc = null;
        }

        /// <summary>
        /// When a virtual machine is configured it becomes the executable and Command is passed to
        /// it as arguments by GetParserCmd; otherwise Command itself is run.
        /// </summary>
        protected virtual string GetCmd(ParserRunnerInfo runnerInfo)
        {
            if (runnerInfo == null || string.IsNullOrEmpty(runnerInfo.VirtualMachine))
                return runnerInfo.Command;

            return runnerInfo.VirtualMachine;
        }

        /// <summary>
        /// Gives what goes before the shell arguments: the Command when a virtual machine runs it,
        /// and empty otherwise, because the command is then the executable.
        /// </summary>
        protected virtual string GetParserCmd(ParserRunnerInfo runnerInfo)
        {
            if (runnerInfo == null)
                return string.Empty;

            if (string.IsNullOrEmpty(runnerInfo.VirtualMachine))
                return string.Empty;

            return runnerInfo.Command;
        }

        protected virtual ExecutionResult Initialize(ParserRunnerInfo runnerInfo)
        {
            // Deleting a leftover flag first means only a flag written by the newly started
            // process can satisfy CheckShellFlag.
            string flag = TmpFSHelper.GetTmpFilePathWithExtension(".flag");

            if (File.Exists(flag))
                File.Delete(flag);

            try
            {
                lock (mLock)
                {
                    Process proc= ProcessBuilder.Build(
                        GetCmd(runnerInfo),
                        ".",
                        GetArguments(runnerInfo, flag)
                    );

                    proc.Start();

                    // Runner info and process are stored only on success, so a failed start leaves
                    // the earlier fields untouched.
                    if (CheckShellFlag(flag, proc))
                    {
                        mRunnerInfo = runnerInfo;
                        mCmdProc = proc;

                        return GetSuccessResult();
                    }

                    // Reports the parser's stderr when it exited with a nonzero code, otherwise
                    // the timeout message.
                    return GetParserErrorResult(
                        GetParserErrorMessage(proc));
                }
            }
            catch(Exception ex)
            {
                mLog.ErrorFormat("Unable to run external parser '{0}': {1}",
                    GetParserCmd(runnerInfo), ex.Message);

                // A Win32Exception whose native code equals MISSING_FILE_CODE is reported as a
                // missing executable; any other exception becomes an execution error carrying its
                // message.
                if (IsMissingExecutableException(ex))
                    return GetProcessErrorResult();

                return GetParserErrorResult(ex.Message);
            }
        }

        /// <summary>
        /// Outcome of Initialize; ErrorMessage is set only for ProcessError and ExecutionError.
        /// </summary>
        protected class ExecutionResult
        {
            internal enum ResultType
            {
                Ok = 0,
                ProcessError = 1,
                ExecutionError = 2
            };

            internal ResultType Result;
            internal string ErrorMessage;
        }

        /// <summary>
        /// Starts the parser when none is held and restarts it with End then Init when it has
        /// exited; a failed start throws ExternalParserException out of SendFileToParse.
        /// </summary>
        void EnsureProcessIsRunning(Process process, ParserRunnerInfo runnerInfo)
        {
            if (process == null)
            {
                Init(runnerInfo);
                return;
            }

            if (!process.HasExited)
                return;

            End();
            Init(runnerInfo);
        }

        /// <summary>
        /// Example: with VirtualMachine "vm" and Command "p" the process is "vm" with arguments p
        /// shell "&lt;flag path&gt;"; with no virtual machine the arguments are the same minus "p",
        /// keeping a leading space.
        /// </summary>
        string GetArguments(ParserRunnerInfo runnerInfo, string shellFlagPath)
        {
            string parserCmd = GetParserCmd(runnerInfo);
            return string.Format("{0} shell \"{1}\"", parserCmd, shellFlagPath);
        }

        /// <summary>
        /// Polls every SLEEP_INTERVAL ms for the flag file and gives up when the process exits or
        /// MAX_WAIT_TIME ms (30 seconds) pass; once the flag appears the process must still be
        /// running for startup to count.
        /// </summary>
        static bool CheckShellFlag(string shellFlagPath, Process parserProcess)
        {
            long sleepStartTime = Environment.TickCount;
            while (!File.Exists(shellFlagPath))
            {
                if (parserProcess.HasExited ||
                    Environment.TickCount - sleepStartTime > MAX_WAIT_TIME)
                    return false;

                Thread.Sleep(SLEEP_INTERVAL);
            }

            return !parserProcess.HasExited;
        }

        static ExecutionResult GetSuccessResult()
        {
            return new ExecutionResult()
            {
                Result = ExecutionResult.ResultType.Ok
            };
        }

        static bool IsMissingExecutableException(Exception exception)
        {
            if (!(exception is Win32Exception))
                return false;

            Win32Exception win32Ex = (Win32Exception)exception;
            return win32Ex.NativeErrorCode == MISSING_FILE_CODE;
        }

        /// <summary>
        /// Stderr is read to the end only after the process has exited, so the read does not wait
        /// on a running parser.
        /// </summary>
        static string GetParserErrorMessage(Process process)
        {
            return process.HasExited && process.ExitCode != 0 ?
                process.StandardError.ReadToEnd() :
                FLAG_ERROR;
        }

        static ExecutionResult GetParserErrorResult(string parserError)
        {
            return new ExecutionResult()
            {
                Result = ExecutionResult.ResultType.ExecutionError,
                ErrorMessage = string.Format(DETAILED_EXECUTION_ERROR, parserError)
            };
        }

        static ExecutionResult GetProcessErrorResult()
        {
            return new ExecutionResult()
            {
                Result = ExecutionResult.ResultType.ProcessError,
                ErrorMessage = EXTERNAL_PARSER_MISSING_ERROR
            };
        }

        static readonly ILog mLog = LogManager.GetLogger(
            "JParserRunner");

        #region Private members

        ParserRunnerInfo mRunnerInfo;
        Process mCmdProc;

        ParserRunnerInfo mDefaultRunnerInfo;

        /// <summary>
        /// Static, so one lock is shared by every runner instance.
        /// </summary>
        static object mLock = new object();

        const int SLEEP_INTERVAL = 100;
        /// <summary>
        /// Milliseconds, compared with differences of Environment.TickCount in CheckShellFlag.
        /// </summary>
        const int MAX_WAIT_TIME = 30000;
        const int MISSING_FILE_CODE = 2;

        #endregion
    }
}
