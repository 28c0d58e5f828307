// Stand-in for RequestTaskDelegate of the client core (Codice.Client.IssueTracker): loads the tasks of branch names.
using System.Collections.Generic;

namespace Codice.Client.IssueTracker
{
    public delegate Dictionary<string, PlasticTask> RequestTaskDelegate(List<string> branchNames);
}
