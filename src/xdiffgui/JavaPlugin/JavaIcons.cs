/*
 * Turns an icon name carried as text into a JavaIcons.Name value. Enum.Parse ignores case, so
 * "fieldprivate" resolves to FieldPrivate. A name that fails to parse, including null or empty
 * text, is logged and replaced by Method, so callers always receive a value.
 */
using System;

using Codice.LogWrapper;

namespace XDiffGui.Semantic
{
    public static class JavaIcons
    {
        public static Name GetIcon(string iconName)
        {
            try
            {
                return (Name)Enum.Parse(typeof(Name), iconName, true);
            }
            catch (Exception ex)
            {
                mLog.ErrorFormat("Cannot parse icon name {0}: {1}", iconName, ex.Message);
                return Name.Method;
            }
        }
        
        public enum Name
        {
            Abstract,

            Class,

            Default,

            Enum,

            Field,

            FieldDefault,

            FieldPrivate,

            FieldProtected,

            FieldPublic,

            Final,

            Import,

            Interface,

            Method,

            MethodDefault,

            MethodPrivate,

            MethodProtected,

            MethodPublic,

            Namespace,

            Native,

            Package,

            Private,

            Protected,

            Static,

            Synchronized,

            Transient,

            Using,

            Volatile
        }

        /// <summary>
        /// The logger is created once per process for this class and is used only by the
        /// parse-failure path.
        /// </summary>
        static ILog mLog = LogManager.GetLogger("JavaIconPrinter");
    }
}
