// Stand-in for DiffViewManager of the client core (Codice.Client.BaseCommands.Differences), which is not part of this project.
using System;

using Codice.CM.Client.Differences;
using Codice.CM.Client.Differences.Graphic;
using Codice.CM.Common;
using Codice.Client.Commands;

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
            throw new NotSupportedException("IsEditableEntry is not stood in");
        }

        public string GetSymbolicRevInfo(CodeReviewData left, string path)
        {
            throw new NotSupportedException("GetSymbolicRevInfo is not stood in");
        }

        public bool IsBigFileEntry(CodeReviewData reviewData, string extension)
        {
            throw new NotSupportedException("IsBigFileEntry is not stood in");
        }

        public void AddBigFileEntry(EntryData entryInfo, RepositorySpec repositorySpec, RevisionInfo revision, string path)
        {
            throw new NotSupportedException("AddBigFileEntry is not stood in");
        }

        public string GetRevisionData(CodeReviewData reviewData, string path)
        {
            throw new NotSupportedException("GetRevisionData is not stood in");
        }

        public ChildItem[] GetChildren(RepositorySpec repositorySpec, RevisionInfo revision)
        {
            throw new NotSupportedException("GetChildren is not stood in");
        }

        public ChildItem[] GetLocalChildren(string path)
        {
            throw new NotSupportedException("GetLocalChildren is not stood in");
        }
    }
}
