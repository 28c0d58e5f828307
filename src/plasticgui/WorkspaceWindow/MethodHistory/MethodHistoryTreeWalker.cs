/*
 * Yields parent/child revision pairs in visiting order, starting at the selected revision. It
 * indexes each revision's children from the shared map once. It then alternates between one step
 * up the selected revision's ancestor chain and one batch of children of an already visited
 * revision, taken through a FIFO queue. It returns null once the queues and the current child list
 * are used up. The child lists shrink during the walk, so each traversal needs a new walker.
 */
using System.Collections.Generic;

using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.MethodHistory
{
    public class MethodHistoryTreeWalker
    {
        public MethodHistoryTreeWalker(
            Dictionary<long, MethodHistoryRevision> revisionCache,
            RevisionInfo selectedRevInfo)
        {
            mRevisionCache = revisionCache;

            InitializeChildRevisionCache(revisionCache.Values);
            InitializeRevisionsToProcess(selectedRevInfo);
        }

        /// <summary>
        /// Example: chain A &lt;- B &lt;- S with S selected and S having children C1 and C2. The
        /// calls return (B,S), (S,C1), (S,C2), (A,B), (null,A), then null.
        /// </summary>
        public MethodHistoryRevisionPair GetNextRevisionPairToProcess()
        {
            if (HasCurrentRevisionToProcess())
                return GetNextCurrentRevisionPairToProcess();

            // Going up is preferred only right after a child batch has started. Otherwise pending
            // child batches are served first, and ancestors resume when none remain.
            if (mProcessParent && mCandidateRevisionsToProcessParents.Count > 0)
                return GetNextCandidateRevisionPairToProcessParents();

            if (mCandidateRevisionsToProcessChildrens.Count > 0)
                return GetNextCandidateRevisionPairToProcessChildrens();

            if (mCandidateRevisionsToProcessParents.Count > 0)
                return GetNextCandidateRevisionPairToProcessParents();

            return null;
        }

        void InitializeChildRevisionCache(
            ICollection<MethodHistoryRevision> revisionList)
        {
            foreach (MethodHistoryRevision revision in revisionList)
            {
                MethodHistoryRevision parent = GetRevision(revision.Revision.ParentId);

                if (parent == null)
                    continue;

                AddRevisionToChildRevisionCache(parent, revision);
            }
        }

        void AddRevisionToChildRevisionCache(
            MethodHistoryRevision revisionParent,
            MethodHistoryRevision revision)
        {
            List<MethodHistoryRevision> children = null;

            if (!mChildRevisionToProcessCache.TryGetValue(revisionParent, out children))
            {
                children = new List<MethodHistoryRevision>();
                mChildRevisionToProcessCache[revisionParent] = children;
            }

            children.Add(revision);
        }

        /// <summary>
        /// If the selected revision is not in the map, both queues stay empty and the first call
        /// returns null.
        /// </summary>
        void InitializeRevisionsToProcess(RevisionInfo selectedRevInfo)
        {
            MethodHistoryRevision selected = GetRevision(selectedRevInfo.Id);

            if (selected == null)
                return;

            mCandidateRevisionsToProcessParents.Enqueue(selected);
            mProcessParent = true;
        }

        bool HasCurrentRevisionToProcess()
        {
            if (mCurrentRevisionsToProcess == null)
                return false;

            return mNextRevisionIndex < mCurrentRevisionsToProcess.Count;
        }

        MethodHistoryRevisionPair GetNextCurrentRevisionPairToProcess()
        {
            MethodHistoryRevision revision = mCurrentRevisionsToProcess[mNextRevisionIndex];
            MethodHistoryRevision parent = GetRevision(revision.Revision.ParentId);

            mNextRevisionIndex++;

            // A revision with children of its own is queued, so its children are visited later as
            // one batch.
            if (HasChildrens(revision))
                mCandidateRevisionsToProcessChildrens.Enqueue(revision);

            return new MethodHistoryRevisionPair(parent, revision);
        }

        MethodHistoryRevisionPair GetNextCandidateRevisionPairToProcessParents()
        {
            MethodHistoryRevision revision = mCandidateRevisionsToProcessParents.Dequeue();
            MethodHistoryRevision parent = GetRevision(revision.Revision.ParentId);

            if (parent != null)
            {
                // Removing the revision from its parent's child list keeps this upward path from
                // being visited again when the parent's children are walked.
                mCandidateRevisionsToProcessParents.Enqueue(parent);

                List<MethodHistoryRevision> siblings = null;
                if (mChildRevisionToProcessCache.TryGetValue(parent, out siblings))
                    siblings.Remove(revision);
            }

            if (HasChildrens(revision))
                mCandidateRevisionsToProcessChildrens.Enqueue(revision);

            mProcessParent = false;

            return new MethodHistoryRevisionPair(parent, revision);
        }

        MethodHistoryRevisionPair GetNextCandidateRevisionPairToProcessChildrens()
        {
            MethodHistoryRevision revision = mCandidateRevisionsToProcessChildrens.Dequeue();

            List<MethodHistoryRevision> children = null;
            // Revisions are queued here only after HasChildrens returned true, so a child list
            // exists.
            mChildRevisionToProcessCache.TryGetValue(revision, out children);

            mCurrentRevisionsToProcess = children;
            mNextRevisionIndex = 0;
            mProcessParent = true;

            return GetNextCurrentRevisionPairToProcess();
        }

        /// <summary>
        /// Returns null for the root marker and for ids missing from the map, such as a parent
        /// outside the revisions found.
        /// </summary>
        MethodHistoryRevision GetRevision(long revisionId)
        {
            if (revisionId == NO_PARENT_ID)
                return null;

            MethodHistoryRevision revision = null;
            mRevisionCache.TryGetValue(revisionId, out revision);
            return revision;
        }

        bool HasChildrens(MethodHistoryRevision revision)
        {
            List<MethodHistoryRevision> children = null;

            if (!mChildRevisionToProcessCache.TryGetValue(revision, out children))
                return false;

            return children != null && children.Count > 0;
        }

        Dictionary<long, MethodHistoryRevision> mRevisionCache;
        /// <summary>
        /// Keyed by revision object; each list is built once in the constructor and only shrinks
        /// afterwards.
        /// </summary>
        Dictionary<MethodHistoryRevision, List<MethodHistoryRevision>> mChildRevisionToProcessCache =
            new Dictionary<MethodHistoryRevision, List<MethodHistoryRevision>>();

        int mNextRevisionIndex;
        List<MethodHistoryRevision> mCurrentRevisionsToProcess;
        bool mProcessParent;

        Queue<MethodHistoryRevision> mCandidateRevisionsToProcessParents =
            new Queue<MethodHistoryRevision>();
        Queue<MethodHistoryRevision> mCandidateRevisionsToProcessChildrens =
            new Queue<MethodHistoryRevision>();

        const long NO_PARENT_ID = -1;
    }
}
