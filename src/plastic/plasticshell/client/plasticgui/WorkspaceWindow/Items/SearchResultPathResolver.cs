/*
 * Two ways to show where a search result lives. The workspace formatter shows the separator plus
 * the directory of the path relative to the workspace, so "src\a.cs" gives "\src" and a root file
 * gives "\". The repository formatter returns the parent directory of the full path.
 */
using System.IO;

using Codice.CM.Common;
using Codice.Client.Common;

namespace PlasticGui.WorkspaceWindow.Items
{
    public class WorkspaceSearchResultPathResolver : ISearchResultPathFormatter
    {
        public WorkspaceSearchResultPathResolver(WorkspaceInfo wkInfo)
        {
            mWkInfo = wkInfo;
        }

        string ISearchResultPathFormatter.GetPath(PathSearchResult searchResult)
        {
            return string.Format(@"{0}{1}",
                Path.DirectorySeparatorChar,
                Path.GetDirectoryName(WorkspacePath.GetWorkspaceRelativePath(
                    mWkInfo.ClientPath, searchResult.FullPath)));
        }

        WorkspaceInfo mWkInfo;
    }

    public class CmSearchResultPathResolver : ISearchResultPathFormatter
    {
        string ISearchResultPathFormatter.GetPath(PathSearchResult searchResult)
        {
            return WorkspacePath.GetParentDirectory(searchResult.FullPath);
        }
    }
}
