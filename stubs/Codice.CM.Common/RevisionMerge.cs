// Stand-in for RevisionMerge of the client core (Codice.CM.Common), which is not part of this project.
namespace Codice.CM.Common
{
    public class RevisionMerge
    {
        public long SrcRevId;
        public long DstRevId;
        public LinkRealizationInfo Link;
        public MergeChangeType Type;
    }
}
