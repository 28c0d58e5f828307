// Stand-in for AnnotateForBranchDifferences of the client core (Codice.Client.BaseCommands.Annotate.ForDifferences):
// annotates a revision's lines and marks the ones written on the given branch.
using System;
using System.Collections.Generic;
using System.Text;

using Codice.Client.Commands;
using Codice.CM.Client.Differences;
using Codice.CM.Client.Gui;
using Codice.CM.Common;

namespace Codice.Client.BaseCommands.Annotate.ForDifferences
{
    public static class AnnotateForBranchDifferences
    {
        public static List<DiffAnnotation> CalculateBranchDifferencesAnnotations(
            RepositorySpec repSpec, RevisionInfo revInfo, string extension, long brId,
            ComparisonMethodTypes comparisonMethod, Encoding encoding)
        {
            return Build(
                AnnotateCmdImpl.Annotate(repSpec, revInfo, null),
                line => line.AnnotateInfo.Rev.BranchId == brId);
        }

        internal static List<DiffAnnotation> Build(List<AnnotatedLine> lines, Predicate<AnnotatedLine> isChangedInDiff)
        {
            return lines.ConvertAll(line => new DiffAnnotation { Line = line, IsChangedInDiff = isChangedInDiff(line) });
        }
    }
}
