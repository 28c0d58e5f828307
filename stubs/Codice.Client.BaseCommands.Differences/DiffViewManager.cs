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
            throw new NotSupportedException("Clear is not stood in");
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
            throw new NotSupportedException("AddBigFileEntry is not stood in");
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

        static string WriteRevisionData(CodeReviewData reviewData, string path)
        {
            string result = BaseServices.GetTmpFilePathWithExtension(System.IO.Path.GetExtension(path));
            new BaseCommandsImpl().GetRevisionDataToFile(reviewData.RepositorySpec, reviewData.Revision, result);
            return result;
        }

        public ChildItem[] GetChildren(RepositorySpec repositorySpec, RevisionInfo revision)
        {
            throw new NotSupportedException("GetChildren is not stood in");
        }

        public ChildItem[] GetLocalChildren(string path)
        {
            throw new NotSupportedException("GetLocalChildren is not stood in");
        }

        const long BIG_FILE_SIZE = 10 * 1024 * 1024;
    }
}
