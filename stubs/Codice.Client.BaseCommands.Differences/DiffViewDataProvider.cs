// Stand-in for DiffViewDataProvider of the client core (Codice.Client.BaseCommands.Differences): writes the data of
// the asked revisions from the in-process repository server into temp files (an empty file for a missing side).
using System;
using System.Collections.Generic;
using System.IO;

using Codice.CM.Common;
using Codice.CM.Server;

namespace Codice.Client.BaseCommands.Differences
{
    public class DiffViewDataProvider : IDiffViewDataProvider
    {
        public void DownloadFile(
            IPreviewGeneratorFactory previewGeneratorFactory,
            RepositorySpec repSpec,
            RevisionInfo revision,
            EnumRevisionType dataType,
            string extension)
        {
            mPending.Add(new KeyValuePair<RepositorySpec, RevisionInfo>(repSpec, revision));
        }

        public void DownloadAll()
        {
            foreach (KeyValuePair<RepositorySpec, RevisionInfo> pending in mPending)
            {
                string key = GetKey(pending.Key, pending.Value);
                if (mFiles.ContainsKey(key))
                    continue;

                string file = Path.Combine(Path.GetTempPath(), "plastic-diff", Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllBytes(file, pending.Value == null ? new byte[0] : RepositoryServer.Get().GetRepository(
                    pending.Key.Server, pending.Key.Name).GetContent(pending.Value.Id) ?? new byte[0]);
                mFiles[key] = file;
            }

            mPending.Clear();
        }

        public string GetDownloadedFile(RepositorySpec repSpec, RevisionInfo revision)
        {
            string result;
            return mFiles.TryGetValue(GetKey(repSpec, revision), out result) ? result : null;
        }

        static string GetKey(RepositorySpec repSpec, RevisionInfo revision)
        {
            return repSpec + "#" + (revision == null ? -1 : revision.Id);
        }

        readonly List<KeyValuePair<RepositorySpec, RevisionInfo>> mPending =
            new List<KeyValuePair<RepositorySpec, RevisionInfo>>();
        readonly Dictionary<string, string> mFiles = new Dictionary<string, string>();
    }
}
