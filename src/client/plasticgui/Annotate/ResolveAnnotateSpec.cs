/*
 * Turns a revision spec string into its repository spec and revision info, returning false instead
 * of throwing. It returns false on null or empty input, when no spec is generated, when the spec
 * resolves to something other than a revision, or when any step throws, which is logged as an
 * error. Both outputs start as null, and repSpec is set only on success.
 */
using System;

using Codice.Client.Common;
using Codice.CM.Common;
using Codice.LogWrapper;

namespace PlasticGui.WorkspaceWindow.Annotate
{
    public static class ResolveAnnotateSpec
    {
        public static bool TryResolve(
            string revisionSpec,
            IUnityOrgResolver unityOrgResolver,
            out RepositorySpec repSpec,
            out RevisionInfo revInfo)
        {
            repSpec = null;
            revInfo = null;

            if (string.IsNullOrEmpty(revisionSpec))
                return false;

            try
            {
                BaseRevSpec baseSpec = new SpecGenerator().GenRevSpec(
                    false, revisionSpec, unityOrgResolver);

                if (baseSpec == null)
                    return false;

                revInfo = new SpecResolver().
                    GetObjectInfoFromSpec(baseSpec) as RevisionInfo;

                if (revInfo == null)
                    return false;

                // A spec of another type makes this cast throw, which is caught below; revInfo
                // then stays set even though false is returned.
                repSpec = ((RepObjectSpec)baseSpec).repSpec;
            }
            catch (Exception ex)
            {
                mLog.ErrorFormat(
                    "Failed to resolve annotate revision spec '{0}': {1}",
                    revisionSpec, ex.Message);

                return false;
            }

            return true;
        }

        static readonly ILog mLog = LogManager.GetLogger("ResolveAnnotateSpec");
    }
}
