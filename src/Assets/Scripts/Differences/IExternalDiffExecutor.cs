/*
 * Declares running a diff for a single DiffViewEntry.
 */
using Codice.CM.Common;

namespace PlasticGui.Diff
{
    public interface IExternalDiffExecutor
    {
        void Diff(DiffViewEntry entry);
    }
}
