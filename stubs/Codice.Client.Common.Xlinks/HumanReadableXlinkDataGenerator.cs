// Stand-in for HumanReadableXlinkDataGenerator of the client core (Codice.Client.Common.Xlinks), which is not part of this project.
namespace Codice.Client.Common.Xlinks
{
    public class HumanReadableXlinkDataGenerator
    {
        public HumanReadableXlinkDataGenerator(BranchResolver branchResolver)
        {
            mBranchResolver = branchResolver;
        }

        readonly BranchResolver mBranchResolver;
    }
}
