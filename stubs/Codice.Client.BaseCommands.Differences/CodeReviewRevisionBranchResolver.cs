// Stand-in for CodeReviewRevisionBranchResolver of the client core (Codice.Client.BaseCommands.Differences): the branch a revision was checked in on.
using Codice.CM.Common;
using Codice.CM.Server;
using Codice.Client.Common;

namespace Codice.Client.BaseCommands.Differences
{
    public class CodeReviewRevisionBranchResolver
    {
        public CodeReviewRevisionBranchResolver(IBranchResolverWithPersmissionProtection brResolver)
        {
            mBrResolver = brResolver;
        }

        public string GetBranchNameForRevision(RepositorySpec repSpec, RevisionInfo revInfo)
        {
            ChangesetInfo changeset = RepositoryServer.Get().GetRepository(
                repSpec.Server, repSpec.Name).GetChangeset(revInfo.Changeset);

            return mBrResolver.GetBranchName(repSpec, changeset.BranchId);
        }

        readonly IBranchResolverWithPersmissionProtection mBrResolver;
    }
}
