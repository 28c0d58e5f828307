// Stand-in for the product's text diff library (Codice.CM.Client.Differences): kinds of text conflict.
namespace Codice.CM.Client.Differences
{
    public enum FileConflictTypes
    {
        ModifiedModified,
        ModifiedDeleted,
        NonAutomatic,
        NoSrcNoDstConflictLines,
        SrcMovedDifferencesBlock,
        Unidentified,
        Manual
    }
}
