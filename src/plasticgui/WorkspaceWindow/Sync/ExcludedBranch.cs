/*
 * Leaf node for a branch in a sync tree. It copies name, comment, GUID, owner and UTC date from a
 * branch info or a sync branch info, or represents a missing branch known only by its GUID. It
 * also carries the server name and a parent assigned through SetParent.
 */
using System;

using Codice.CM.Common;
using Codice.CM.Common.Replication;

namespace PlasticGui.WorkspaceWindow.Sync
{
    public class ExcludedBranch : IPlasticTreeNode
    {
        public string Name { get { return mName; } }
        public string Comment { get { return mComment; } }
        public Guid GUID { get { return mGUID; } }
        public SEID Owner { get { return mOwner; } }
        public DateTime UtcDate { get { return mUtcDate; } }
        public bool IsMissing { get { return mIsMissing; } }

        /// <summary>
        /// Both info constructors copy the same five fields; only the source type and the parameter
        /// order differ.
        /// </summary>
        public ExcludedBranch(string server, BranchInfo br)
        {
            mName = br.Name;
            mComment = br.Comment;
            mGUID = br.GUID;
            mOwner = br.Owner;
            mUtcDate = br.UtcTimeStamp;
            mServer = server;
        }

        public ExcludedBranch(SyncBranchInfo br, string server)
        {
            mName = br.Name;
            mComment = br.Comment;
            mGUID = br.GUID;
            mOwner = br.Owner;
            mUtcDate = br.UtcTimeStamp;
            mServer = server;
        }

        public ExcludedBranch(Guid missingBrGuid, string server)
        {
            // A missing branch shows its GUID text as its name. Its comment stays null, owner and
            // date keep their defaults, and IsMissing is true.
            mName = missingBrGuid.ToString();
            mGUID = missingBrGuid;
            mIsMissing = true;
            mServer = server;
        }

        public string GetServer()
        {
            return mServer;
        }

        internal void SetParent(IPlasticTreeNode parent)
        {
            mParent = parent;
        }

        /// <summary>
        /// Always a leaf: zero children and a null child enumeration.
        /// </summary>
        int IPlasticTreeNode.GetChildrenCount()
        {
            return 0;
        }

        IPlasticTreeNode IPlasticTreeNode.GetParent()
        {
            return mParent;
        }

        System.Collections.Generic.IEnumerable<IPlasticTreeNode> IPlasticTreeNode.GetChildren()
        {
            return null;
        }

        IPlasticTreeNode mParent;

        readonly string mName;
        readonly string mComment;
        readonly Guid mGUID;
        readonly SEID mOwner;
        readonly DateTime mUtcDate;
        readonly bool mIsMissing;

        string mServer;
    }
}
