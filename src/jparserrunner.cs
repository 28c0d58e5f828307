/*
 * Runs the Java parser as an external process. It chooses a JVM, finds the parser jar in the
 * application directory and passes "-jar" with its path as arguments. Initialize checks the jar
 * and the JVM version before the base runner starts anything, and each failure comes back as an
 * ExecutionResult with its own message instead of an exception.
 */
using System.IO;

using Codice.Utils;

namespace Codice.CM.SemanticMerge
{
    public class JParserRunner : ExternalParserRunner
    {
        public JParserRunner(string jar)
        {
            mJavaArchiveName = jar;
        }

        protected override string GetCmd(ParserRunnerInfo runnerInfo)
        {
            // A VirtualMachine set in the runner info is used as given. Otherwise the bare command
            // name is used, and the system must find it on its own.
            if (runnerInfo == null || string.IsNullOrEmpty(runnerInfo.VirtualMachine))
                return PlatformIdentifier.IsWindows() ? "java.exe" : "java";

            return runnerInfo.VirtualMachine;
        }

        protected override string GetParserCmd(ParserRunnerInfo runnerInfo)
        {
            string javaParserJarPath = GetJavaParserJarPath();
            // The path is quoted so that an application directory with spaces stays one argument.
            return string.Format("-jar \"{0}\"", javaParserJarPath);
        }

        protected override ExecutionResult Initialize(ParserRunnerInfo runnerInfo)
        {
            string javaParserJarPath = GetJavaParserJarPath();

            // The order matters: a missing jar is reported before the JVM is probed, and the
            // version check runs before the base runner starts a process.
            if (!File.Exists(javaParserJarPath))
                return GetParserNotFoundResult(mJavaArchiveName);

            // GetCmd returns the same command that will start the parser, so the JVM checked here
            // is the one that will be used.
            if (!IsSupportedVersion(GetCmd(runnerInfo)))
                return GetIncorrectJavaVersionResult();

            ExecutionResult result = base.Initialize(runnerInfo);

            // Since the jar and version checks have already passed, a ProcessError from the base
            // is reported as a missing JVM.
            if (result.Result == ExecutionResult.ResultType.ProcessError)
                return GetJvmNotFoundErrorResult();

            return result;
        }

        string GetJavaParserJarPath()
        {
            return Path.Combine(GetJavaParserDirectoryPath(), mJavaArchiveName);
        }

        static string GetJavaParserDirectoryPath()
        {
            return Config.GetAppPath();
        }

        static bool IsSupportedVersion(string jvmPath)
        {
            JavaVersionChecker.VersionCheckResult result = JavaVersionChecker.Supports(
                jvmPath, MINIMUM_JVM_VERSION);

            // Only a definite No fails the check; any other result lets startup continue.
            return result != JavaVersionChecker.VersionCheckResult.No;
        }

        static ExecutionResult GetParserNotFoundResult(string javaArchiveName)
        {
            return new ExecutionResult 
            { 
                Result = ExecutionResult.ResultType.ProcessError, 
                ErrorMessage = GetParserNotFoundError(javaArchiveName)
            };
        }

        static string GetParserNotFoundError(string javaArchiveName)
        {
            // The message names the jar and the directory it was expected in.
            return string.Format(
                PARSER_NOT_FOUND_ERROR, 
                javaArchiveName, 
                GetJavaParserDirectoryPath());
        }

        static ExecutionResult GetIncorrectJavaVersionResult()
        {
            return new ExecutionResult
            {
                Result = ExecutionResult.ResultType.ExecutionError,
                ErrorMessage = INCORRECT_JAVA_VERSION_ERROR
            };
        }

        private static ExecutionResult GetJvmNotFoundErrorResult()
        {
            return new ExecutionResult 
            { 
                Result = ExecutionResult.ResultType.ProcessError, 
                ErrorMessage = JVM_NOT_FOUND_ERROR
            };
        }

        string mJavaArchiveName;

        // Java LTS version
        const int MINIMUM_JVM_VERSION = 8;

        const string PARSER_NOT_FOUND_ERROR = "{0} couldn't be found in '{1}'.";
        public const string JVM_NOT_FOUND_ERROR = "The Java virtual machine couldn't be found. \nPlease check that a JVM version 8 or higher is installed and the location exists in the system path environment variable. You can use the -vm command line argument in the semanticmergetool.conf file if you prefer to specify a JVM of your choice explicitly.";
        const string INCORRECT_JAVA_VERSION_ERROR = "A higher JVM version is required. Please install JVM version 8 or higher and add it to the path environment variable: https://www.java.com/es/download/";
    }
}
