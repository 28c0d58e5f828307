/*
 * Contract that shows an untyped IList of report lines for a workspace.
 */
using System.Collections;

using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.Update
{
    public interface IUpdateReport
    {
        void Show(WorkspaceInfo wkInfo, IList reportLines);
    }
}
