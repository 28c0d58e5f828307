// Stand-in for CodeReviewData of the client core (Codice.CM.Common), which is not part of this project.
using System;

namespace Codice.CM.Common
{
    public class CodeReviewData
    {
        public RevisionInfo Revision;

        public RepositorySpec RepositorySpec;

        public void SetAsMergeType()
        {
            throw new NotSupportedException("SetAsMergeType is not stood in");
        }

        public bool bIsPurged;

        public string RevSpec;

        public EnumRevisionType DataType;

        public bool bEditable;

        public int FsProtection;

        public bool bLocalData;

        public Codice.CM.Common.Mount.MountPoint Mount;
    }
}
