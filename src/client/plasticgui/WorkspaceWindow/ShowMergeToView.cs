/*
 * Opens a merge-to view between two branches given as spec strings. The ThreadWaiter's first
 * delegate parses both specs and loads their branch objects into captured locals. The second
 * delegate reads those locals. It displays any exception; otherwise it launches the merge through
 * the given launcher.
 */
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.CM.Common;

using PlasticGui.WorkspaceWindow.Merge;

namespace PlasticGui.WorkspaceWindow
{
    public static class ShowMergeToView
    {
        public static void FromArgs(string srcBranch, string dstBranch, IMergeViewLauncher mergeViewLauncher)
        {
            SpecGenerator spg = new SpecGenerator();
            IUnityOrgResolver unityOrgResolver = CmConnection.Get().UnityOrgResolver;

            RepositorySpec repSpec = null;
            BranchInfo srcBranchInfo = null;
            BranchInfo dstBranchInfo = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                () =>
                {
                    BranchSpec srcBranchSpec = spg.GetObjectSpec(srcBranch,
                        unityOrgResolver) as BranchSpec;
                    BranchSpec dstBranchSpec = spg.GetObjectSpec(dstBranch,
                        unityOrgResolver) as BranchSpec;

                    // If either string does not parse to a branch spec, INCORRECT_SPEC is thrown,
                    // and the completion delegate displays it.
                    if (srcBranchSpec == null || dstBranchSpec == null)
                        throw new CmException("INCORRECT_SPEC");

                    // A branch spec without a repository spec ends quietly. The branch infos stay
                    // null, so nothing is launched and no error is shown.
                    if (srcBranchSpec.repSpec == null || dstBranchSpec.repSpec == null)
                        return;

                    if (!srcBranchSpec.repSpec.Equals(dstBranchSpec.repSpec))
                        throw new CmClientException(
                            "MUST_BE_ON_SAME_REP", new string[] { srcBranch, dstBranch, });

                    repSpec = srcBranchSpec.repSpec;
                    // A spec whose object is not a BranchInfo also leaves null, which the
                    // completion step treats the same way.
                    srcBranchInfo = Plastic.API.GetObjectInfoFromSpec(srcBranchSpec) as BranchInfo;
                    dstBranchInfo = Plastic.API.GetObjectInfoFromSpec(dstBranchSpec) as BranchInfo;
                },
                () =>
                {
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    if (srcBranchInfo == null || dstBranchInfo == null)
                        return;

                    // Launched as BranchMergeTo using the source repository, since both branches
                    // were checked to share it.
                    mergeViewLauncher.MergeFromInterval(
                        repSpec, srcBranchInfo, dstBranchInfo, EnumMergeType.BranchMergeTo, false);
                });
        }
    }
}
