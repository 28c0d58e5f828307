// Stand-in for DiffViewManager of the client core (Codice.Client.BaseCommands.Differences), which is not part of this project.
using System;

using Codice.CM.Client.Differences;
using Codice.CM.Client.Differences.Graphic;
using Codice.CM.Common;
using Codice.Client.Commands;
using Codice.Client.Common;

namespace Codice.Client.BaseCommands.Differences
{
    public class DiffViewManager
    {
        public IBigFileDownloader BigFileDownloader;

        public void Clear()
        {
            // The temp files written for the entries shown so far are removed.
            lock (mTempFiles)
            {
                foreach (string file in mTempFiles)
                    System.IO.File.Delete(file);
                mTempFiles.Clear();
            }
        }

        public bool IsEditableEntry(DiffViewEntry entry, out string workspacePathForEdition)
        {
            workspacePathForEdition = null;
            return entry.Right != null && entry.Right.bLocalData;
        }

        public string GetSymbolicRevInfo(CodeReviewData left, string path)
        {
            if (left.bLocalData || left.Revision == null)
                return path;

            return string.Format("{0}#cs:{1}", path, left.Revision.Changeset);
        }

        public bool IsBigFileEntry(CodeReviewData reviewData, string extension)
        {
            return BigFileDownloader != null && reviewData.Revision != null && reviewData.Revision.Size > BIG_FILE_SIZE;
        }

        public void AddBigFileEntry(EntryData entryInfo, RepositorySpec repositorySpec, RevisionInfo revision, string path)
        {
            // The in-process server is at hand: the big file is fetched at once.
            CodeReviewData data = new CodeReviewData();
            data.RepositorySpec = repositorySpec;
            data.Revision = revision;
            entryInfo.File = WriteRevisionData(data, path);
            entryInfo.Encoding = BaseServices.CalcFileEncoding(entryInfo.File, System.Text.Encoding.UTF8);
        }

        public string GetRevisionData(CodeReviewData reviewData, string path)
        {
            return WriteRevisionData(reviewData, path);
        }

        public string GetLeftRevisionData(DiffViewEntry entry)
        {
            return WriteRevisionData(entry.Left, entry.Path);
        }

        public string GetRightRevisionData(DiffViewEntry entry)
        {
            return WriteRevisionData(entry.Right, entry.Path);
        }

        // A workspace file is shown as it is; a revision's data goes to a temp file.
        string WriteRevisionData(CodeReviewData reviewData, string path)
        {
            if (reviewData.bLocalData)
                return reviewData.RevSpec;

            string result = BaseServices.GetTmpFilePathWithExtension(System.IO.Path.GetExtension(path));
            new BaseCommandsImpl().GetRevisionDataToFile(reviewData.RepositorySpec, reviewData.Revision, result);
            lock (mTempFiles)
                mTempFiles.Add(result);
            return result;
        }

        public ChildItem[] GetChildren(RepositorySpec repositorySpec, RevisionInfo revision)
        {
            return Codice.CM.Server.RepositoryServer.Get().GetRepository(
                repositorySpec.Server, repositorySpec.Name).GetDirectoryChildren(revision.Id);
        }

        public ChildItem[] GetLocalChildren(string path)
        {
            // The items of a folder on disk (the workspace metadata left out).
            System.Collections.Generic.List<ChildItem> result = new System.Collections.Generic.List<ChildItem>();
            foreach (string entry in System.IO.Directory.EnumerateFileSystemEntries(path))
            {
                if (System.IO.Path.GetFileName(entry) == Codice.CM.WorkspaceServer.WorkspaceStore.METADATA_FOLDER)
                    continue;

                ChildItem item = new ChildItem();
                item.Name = System.IO.Path.GetFileName(entry);
                item.IsDirectory = System.IO.Directory.Exists(entry);
                item.Type = item.IsDirectory ? EnumRevisionType.Directory : EnumRevisionType.Text;
                item.FileItemId = -1;
                item.FileRevisionId = -1;
                result.Add(item);
            }
            return result.ToArray();
        }

        const long BIG_FILE_SIZE = 10 * 1024 * 1024;

        readonly System.Collections.Generic.List<string> mTempFiles = new System.Collections.Generic.List<string>();
    }
}
