// Stand-in for ChangeInfo of the client core (Codice.Client.BaseCommands): one pending change of a workspace.
using System.IO;

using Codice.CM.Common;

namespace Codice.Client.BaseCommands
{
    public class ChangeInfo
    {
        public string Path;
        public string OldPath;
        public ChangeTypes ChangeTypes;
        public bool IsDirectory;
        public bool IsXlink;
        public long Size;
        public double SimilarityPerUnit;
        public RepositorySpec RepositorySpec;
        public RevisionInfo RevInfo;
        public Codice.Client.Commands.Xlinks.ClientXlink ClientXLink;
        public ChangeLocalInfo LocalInfo = new ChangeLocalInfo();
        public ChangeLocalInfo WkLocalInfo;

        public string GetFullPath()
        {
            return Path;
        }

        public string GetExtension()
        {
            return System.IO.Path.GetExtension(Path);
        }
    }
}
