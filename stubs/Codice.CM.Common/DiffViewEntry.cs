// Stand-in for DiffViewEntry of the client core (Codice.CM.Common), which is not part of this project.
using System;

using Codice.CM.Common.Merge;
using Codice.CM.Common.Mount;

namespace Codice.CM.Common
{
    public class DiffViewEntry
    {
        public Difference Difference;
        public MountPointWithPath MountPointWithPath;

        public EnumCodeReviewEntryType Type;

        public string Path;

        public CodeReviewData Left;

        public CodeReviewData Right;

        public bool HasAnyXlinkEntry()
        {
            return Difference is DiffXlinkChanged;
        }

        public bool IsXlinkChangedEntry()
        {
            return Difference is DiffXlinkChanged && Difference.Status == Difference.DiffNodeStatus.Changed;
        }

        // An added or deleted item: only one side of the diff has it.
        public bool IsSingleContributor()
        {
            return Left == null || Right == null;
        }

        public RepositorySpec RepSpec;

        public MountPoint Mount;
    }
}
