// Stand-in for the product's repository server (Codice.CM.Server): the tree of a changeset, its revisions by path.
using System.Collections.Generic;

using Codice.CM.Common;

namespace Codice.CM.Server
{
    public class ChangesetTree
    {
        public ChangesetTree(Dictionary<string, RevisionInfo> revisionsByPath)
        {
            mRevisionsByPath = revisionsByPath;
        }

        public RevisionInfo GetRevision(string path)
        {
            RevisionInfo result;
            return mRevisionsByPath.TryGetValue(path, out result) ? result : null;
        }

        public Dictionary<string, RevisionInfo> GetRevisionsByPath()
        {
            return new Dictionary<string, RevisionInfo>(mRevisionsByPath);
        }

        readonly Dictionary<string, RevisionInfo> mRevisionsByPath;
    }
}
