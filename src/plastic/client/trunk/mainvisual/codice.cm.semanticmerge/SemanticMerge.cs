/*
 * Holds an exception that pairs a failure with the conflict it was raised for, and a helper that
 * locates configuration files.
 */
using System;
using System.IO;

using Codice.Utils;

namespace Codice.CM.SemanticMerge
{
    [Serializable]
    public class SmConflictCannotBeResolvedException : Exception
    {
        /// <summary>
        /// The wrapped exception is kept in Error rather than given to the base constructor, and
        /// the conflict is kept in Conflict.
        /// </summary>
        public SmConflictCannotBeResolvedException(Exception innerException, Conflict conflict)
        {
            Conflict = conflict;
            Error = innerException;
        }

        public Conflict Conflict
        {
            get;
            private set;
        }

        public Exception Error
        {
            get;
            private set;
        }
    }

    public static class Config
    {
        public static string GetAppPath()
        {
            return AssemblyLocation.GetAssemblyDirectory(System.Reflection.Assembly.GetExecutingAssembly());
        }

        /// <summary>
        /// A file beside the executing assembly takes precedence. Otherwise the lookup is left to
        /// UserConfigFolder.
        /// </summary>
        public static string GetConfigFileName(string configfile)
        {
            string customFile = Path.Combine(GetAppPath(), configfile);

            if (File.Exists(customFile))
                return customFile;

            return UserConfigFolder.GetConfigFile(configfile);
        }
    }
}
