// Stand-in for ClientWritableXlinkConflict of the client core (Codice.Client.Commands.Merge): a writable Xlink changed
// by both contributors, with the merge of its repository. The stand-in repositories have no Xlinks, so none is found.
using Codice.CM.Common.Merge;

namespace Codice.Client.Commands.Merge
{
    public class ClientWritableXlinkConflict : DirectoryConflict
    {
        public MergeResult XlinkMergeResult;
        public Codice.CM.Common.MergeSource XlinkMergeSource;
        public MergeConflictArray ResolvedConflicts;
    }
}
