// Stand-in for the product's text diff library (Codice.CM.Client.Differences): kinds of text conflict.
namespace Codice.CM.Client.Differences
{
    public enum FileConflictTypes
    {
        Contents,
        ModifiedModified,
        ModifiedDeleted,
        NonAutomatic,
        NoSrcNoDstConflictLines,
        SrcMovedDifferencesBlock,
        Unidentified,
        // A conflict of contents is the one the user resolves by hand.
        Manual = Contents
    }
}
