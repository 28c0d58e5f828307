// Stand-in for MergeTypeTranslator of the client core (Codice.Client.Commands.Merge), which is not part of this project.
using Codice.CM.Common;

namespace Codice.Client.Commands.Merge
{
    public static class MergeTypeTranslator
    {
        public static MergeType GetMergeType(MergeSource mergeSource)
        {
            return mergeSource.mergeType;
        }
    }
}
