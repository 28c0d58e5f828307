/*
 * Extends annotation loading with filling xlink targets into a list of client diffs.
 */
using System.Collections.Generic;

using Codice.Client.Commands;

namespace PlasticGui.Diff.Annotate
{
    public interface IDiffAnnotateLoader<T> : IAnnotateLoader<T>
    {
        void FillXlinksTargets(List<ClientDiff> diffs);
    }
}
