/*
 * Two values, Src and Dst, passed to IAddedCandidateChecker to pick a side.
 */
namespace PlasticGui.WorkspaceWindow.Merge.MultiFile
{
    public enum AddedContributor
    {
        Src,
        Dst
    }
}
