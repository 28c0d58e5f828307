// Stand-in for DiffViewEntryBuilder of the client core (Codice.Client.BaseCommands.Differences): the kind of a review diff entry from its sides.
using Codice.CM.Common;

namespace Codice.Client.BaseCommands.Differences
{
    public static class DiffViewEntryBuilder
    {
        public static void CalculateTypeFromContent(DiffViewEntry entry)
        {
            if (entry.Left == null || entry.Left.Revision == null)
                entry.Type = EnumCodeReviewEntryType.Added;
            else if (entry.Right == null || entry.Right.Revision == null)
                entry.Type = EnumCodeReviewEntryType.Deleted;
            else
                entry.Type = EnumCodeReviewEntryType.Changed;
        }
    }
}
