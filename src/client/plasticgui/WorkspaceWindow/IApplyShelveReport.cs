/*
 * Contract with one Show call taking a WorkspaceInfo and a list of ItemError.
 */
using System.Collections.Generic;

using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow
{
    public interface IApplyShelveReport
    {
        void Show(WorkspaceInfo wkInfo, List<ItemError> errors);
    }
}
