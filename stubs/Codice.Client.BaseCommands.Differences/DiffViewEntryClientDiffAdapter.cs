// Stand-in for DiffViewEntryClientDiffAdapter of the client core (Codice.Client.BaseCommands.Differences), which is not part of this project.
using System;

using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.CM.Common.Mount;
using Codice.Client.Common;

namespace Codice.Client.BaseCommands.Differences
{
    public class DiffViewEntryClientDiffAdapter
    {
        public DiffViewEntry Adapt(MountPoint mount, Difference diff)
        {
            throw new NotSupportedException("Adapt is not stood in");
        }

        public DiffViewEntryClientDiffAdapter(BranchResolver branchResolver, FileTypeChecker fileTypeChecker, string wkPath)
        {
        }

        public void Clear()
        {
            throw new NotSupportedException("Clear is not stood in");
        }

        public void SetFileTypeChecker(FileTypeChecker fileTypeChecker)
        {
            throw new NotSupportedException("SetFileTypeChecker is not stood in");
        }

        public DiffViewEntry GetChanged(MountPoint mount, RevisionInfo revInfo)
        {
            throw new NotSupportedException("GetChanged is not stood in");
        }
    }
}
