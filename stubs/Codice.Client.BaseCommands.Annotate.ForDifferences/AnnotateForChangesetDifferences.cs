// Stand-in for AnnotateForChangesetDifferences of the client core (Codice.Client.BaseCommands.Annotate.ForDifferences):
// annotates a revision's lines and marks the ones the given changeset wrote.
using System.Collections.Generic;
using System.Text;

using Codice.Client.Commands;
using Codice.CM.Client.Differences;
using Codice.CM.Client.Gui;
using Codice.CM.Common;

namespace Codice.Client.BaseCommands.Annotate.ForDifferences
{
    public static class AnnotateForChangesetDifferences
    {
        public static List<DiffAnnotation> CalculateChangesetDifferencesAnnotations(
            RepositorySpec repSpec, RevisionInfo revInfo, string extension, long csetId,
            ComparisonMethodTypes comparisonMethod, Encoding encoding)
        {
            return AnnotateForBranchDifferences.Build(
                AnnotateCmdImpl.Annotate(repSpec, revInfo, null),
                line => line.AnnotateInfo.Rev.Changeset == csetId);
        }
    }
}
