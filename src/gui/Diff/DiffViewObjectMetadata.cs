/*
 * Describes the object under review, such as its repository, author, name, guid, comment, time and
 * left-side object.
 */
using System;

using Codice.CM.Common;
using Codice.Utils;

namespace PlasticGui.Diff
{
    public class DiffViewObjectMetadata
    {
        public string ObjectShortGuid { get { return ShortGuid.Get(ObjectGuid); } }
        /// <summary>
        /// Gives "br:" plus ObjectName for a BranchInfo and "cs:" plus ObjectName for anything
        /// else, including a null RepObject.
        /// </summary>
        public string ObjectSpec
        {
            get
            {
                if (RepObject is BranchInfo)
                    return "br:" + ObjectName;

                return "cs:" + ObjectName;
            }
        }

        public RepositorySpec RepSpec;
        public RepObjectInfo RepObject;

        public string UserName;
        public string ObjectName;
        public string ObjectGuid;
        public string Comment;
        public DateTime TimeStamp;

        public RepObjectInfo LeftRepObject;
    }
}
