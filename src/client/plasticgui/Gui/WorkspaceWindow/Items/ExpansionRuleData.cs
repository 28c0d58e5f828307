/*
 * Holds the source and destination branches for an expansion rule, plus two flags that both start
 * false.
 */
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.Items
{
    public class ExpansionRuleData
    {
        public BranchInfo SourceBranch;
        public BranchInfo DestinationBranch;
        public bool IsUserDefined = false;
        public bool IsMainMainRuleCreated = false;
    }
}
