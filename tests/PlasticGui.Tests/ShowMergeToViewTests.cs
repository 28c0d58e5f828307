/*
 * Checks that ShowMergeToView.FromArgs turns two "br:path@repspec" arguments into one merge-to
 * request on the merge view launcher, with the first argument as the source and the second as the
 * destination. It also checks that branches from two different repositories are refused with an
 * exception.
 */
using System;

using Codice.CM.Common;
using Codice.CM.Server;
using PlasticGui.WorkspaceWindow;
using Xunit;

namespace PlasticGui.Tests
{
    public class ShowMergeToViewTests : RepositoryTest
    {
        [Fact]
        public void MergeToArgumentsOpenTheMergeViewFromTheSourceToTheDestinationBranch()
        {
            RepositoryData repository = RepositoryServer.Get().GetRepository(mRepSpec.Server, mRepSpec.Name);
            repository.CreateBranch("/main/task", -1, "", Environment.UserName);
            CallRecorder launcher;

            ShowMergeToView.FromArgs("br:/main/task@" + mRepSpec, "br:/main@" + mRepSpec,
                CallRecorder.Create<IMergeViewLauncher>(out launcher));

            // The call's arguments are, in order: the repository spec, the source branch, the
            // destination branch and the merge type.
            object[] merge = Assert.Single(launcher.CallsTo("MergeFromInterval"));
            Assert.Equal(mRepSpec, merge[0]);
            Assert.Equal("/main/task", ((BranchInfo)merge[1]).Name);
            Assert.Equal("/main", ((BranchInfo)merge[2]).Name);
            Assert.Equal(EnumMergeType.BranchMergeTo, merge[3]);
        }

        [Fact]
        public void BranchesOfTwoRepositoriesCannotBeMerged()
        {
            RepositorySpec other = Plastic.API.CreateRepository(mRepSpec.Server, "art").GetRepSpec();
            CallRecorder launcher;

            InvalidOperationException error = Assert.Throws<InvalidOperationException>(() =>
                ShowMergeToView.FromArgs("br:/main@" + other, "br:/main@" + mRepSpec,
                    CallRecorder.Create<IMergeViewLauncher>(out launcher)));

            // The assertion checks for the MUST_BE_ON_SAME_REP key text inside the exception
            // message.
            Assert.Contains("MUST_BE_ON_SAME_REP", error.Message);
        }
    }
}
