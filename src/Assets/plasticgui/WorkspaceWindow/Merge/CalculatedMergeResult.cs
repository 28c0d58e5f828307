/*
 * Plain container that lets the outputs of a merge calculation travel as one object: stored
 * progress, merge source, mount point with path, conflicts and merge result.
 */
using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.CM.Common.Mount;
using Codice.CM.Common.Serialization;

using Codice.Client.BaseCommands.Merge;

namespace PlasticGui.WorkspaceWindow.Merge
{
    public class CalculatedMergeResult
    {
        public StoreMergeProgress StoreMergeProgress;
        public MergeSource MergeSource;
        public MountPointWithPath MountPoint;
        public MergeConflictArray MergeConflicts;
        public MergeResult MergeResult;
    }
}
