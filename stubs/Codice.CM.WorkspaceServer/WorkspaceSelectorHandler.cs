// Stand-in for the workspace server's selector handler (Codice.CM.WorkspaceServer): reads the text of a workspace
// selector (repository "rep@server", path "/", br "/main/task" [changeset "n"] or label "name" lines).
using System.Text.RegularExpressions;

using Codice.CM.Common;
using Codice.CM.Common.Selectors;
using Codice.CM.Interfaces;
using Codice.CM.Server;

namespace Codice.CM.WorkspaceServer
{
    public class WorkspaceSelectorHandler : ISelectorHandler
    {
        public WorkspaceSelector GetSelectorFromText(string selectorText, bool bResolveRepSpec)
        {
            WorkspaceSelector result = new WorkspaceSelector();
            result.RepSpec = GetValue(selectorText, "repository");
            result.BranchName = GetValue(selectorText, "br");

            string label = GetValue(selectorText, "label");
            if (label != null)
            {
                RepositorySpec repSpec = RepositorySpec.Parse(result.RepSpec);
                RepositoryData repository = RepositoryServer.Get().GetRepository(repSpec.Server, repSpec.Name);
                result.BranchName = repository.GetBranch(
                    repository.GetChangeset(repository.GetLabel(label).Changeset).BranchId).Name;
            }

            return result;
        }

        public RepositoryInfo GetTargetRepInfo(WorkspaceInfo wkInfo)
        {
            return WorkspaceContent.GetRepository(wkInfo).Info;
        }

        static string GetValue(string selectorText, string key)
        {
            Match match = Regex.Match(selectorText, key + " \"([^\"]*)\"");
            return match.Success ? match.Groups[1].Value : null;
        }
    }
}
