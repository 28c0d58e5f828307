/*
 * Lists diff viewer kinds: None, three single-content viewers and five diff viewers, one of them
 * for xlinks.
 */
namespace PlasticGui.Diff
{
    public enum DiffViewerType
    {
        None,

        TextContent,
        BinContent,
        DirContent,

        TextDiff,
        ImageDiff,
        BinDiff,
        DirDiff,
        XlinkDiff,
    }
}
