/*
 * Carries the outcome of a filter rules confirmation. Result starts false, so
 * AddFilesFilterPatternsOperation.Run applies nothing unless it is set to true.
 */
namespace PlasticGui.WorkspaceWindow.Items
{
    public struct FilterRulesConfirmationData
    {
        public bool Result;
        public bool ApplyRulesToAllWorkspaces;
        public string[] Rules;

        public FilterRulesConfirmationData(
            bool applyRulesToAllWorkspaces,
            string[] rules)
        {
            Result = false;
            ApplyRulesToAllWorkspaces = applyRulesToAllWorkspaces;
            Rules = rules;
        }
    }
}
