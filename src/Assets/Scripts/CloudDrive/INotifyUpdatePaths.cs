/*
 * Declares callbacks to refresh a view silently and to report errors for a named workspace.
 */
using System.Collections.Generic;

using Codice.CM.Common;

namespace PlasticGui.CloudDrive
{
    public interface INotifyUpdatePaths
    {
        void RefreshViewSilently();
        void ShowErrors(string wkName, List<ErrorMessage> errors);
    }
}
