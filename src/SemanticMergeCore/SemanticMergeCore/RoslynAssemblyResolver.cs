using System;
using System.IO;
using System.Reflection;

using Codice.LogWrapper;
using Codice.Utils;

using ResolveEventArgs = System.ResolveEventArgs;

namespace Codice.CM.SemanticMerge
{
    internal static class RoslynAssemblyResolver
    {
        /// <summary>
        /// Subscribes at most once. The flag is set even if subscribing throws, so it is never
        /// retried.
        /// </summary>
        internal static void InstallAssemblyResolver()
        {
            if (mIsInstalled)
                return;

            try
            {
                AppDomain.CurrentDomain.AssemblyResolve += AssemblyResolve;
            }
            finally
            {
                mIsInstalled = true;
            }
        }

        static Assembly AssemblyResolve(object sender, ResolveEventArgs args)
        {
            string strippedName = new AssemblyName(args.Name).Name;

            if (!strippedName.EndsWith(".dll"))
                strippedName += ".dll";

            // Only these two assemblies are redirected. Returning null leaves every other request
            // to the runtime.
            if (strippedName != "System.Runtime.CompilerServices.Unsafe.dll"
                && strippedName != "System.ValueTuple.dll")
                return null;

            mLog.DebugFormat("AssemblyResolve request '{0}'", args.Name);

            // The candidate is loaded from the application directory.
            string assemblyCandidate = Path.Combine(
                ApplicationLocation.GetAppPath(),
                strippedName);

            mLog.DebugFormat("Loaded assembly from '{0}'", assemblyCandidate);

            return Assembly.LoadFrom(assemblyCandidate);
        }

        static bool mIsInstalled;

        static readonly ILog mLog = LogManager.GetLogger("RoslynAssemblyResolver");
    }
}
