/*
 * Six kinds of difference, from added through to moved across files.
 */
namespace XDiffGui.Semantic
{
    public enum DifferenceCategoryType
    {
        Added,
        Deleted,
        Changed,
        Moved,
        Renamed,
        MultiFileMoved
    }
}
