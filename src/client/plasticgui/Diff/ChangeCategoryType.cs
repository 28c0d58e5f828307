/*
 * Categories of a diff change, from added to moved and merged, plus Unknown and FSProtection.
 */
namespace PlasticGui.Diff
{
    public enum ChangeCategoryType
    {
        Unknown,
        Added,
        Changed,
        Deleted,
        Moved,
        Merged,
        FSProtection
    }
}
