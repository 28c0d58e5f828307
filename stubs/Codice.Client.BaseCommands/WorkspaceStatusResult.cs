// Stand-in for WorkspaceStatusResult of the client core (Codice.Client.BaseCommands), which is not part of this project.
using System.Collections.Generic;

namespace Codice.Client.BaseCommands
{
    public class WorkspaceStatusResult
    {
        public List<ChangeInfo> Changes;
        public WorkspaceStatusExecutionTimes ExecutionTimes = new WorkspaceStatusExecutionTimes();
    }
}
