// Stand-in for MergeTypeResolver of the client core (Codice.Client.Common): the text of a merge type.
using Codice.CM.Common;

namespace Codice.Client.Common
{
    public static class MergeTypeResolver
    {
        public static string GetMergeTypeString(MergeType mergeType)
        {
            switch (mergeType)
            {
                case MergeType.CherryPick:
                    return "Cherry pick";
                case MergeType.IntervalCherryPick:
                    return "Interval cherry pick";
                case MergeType.IntervalCherryPickSubtractiveMerge:
                    return "Interval subtractive merge";
                case MergeType.SubtractiveMerge:
                    return "Subtractive merge";
            }

            return "Merge";
        }
    }
}
