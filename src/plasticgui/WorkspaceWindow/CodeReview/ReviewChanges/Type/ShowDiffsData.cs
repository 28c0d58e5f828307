/*
 * Carries one diff calculation's result from the branch and changeset calculators to the views:
 * the diffs, the branch resolver used to read them and the header metadata. WindowsParameters
 * stays null when a Unix builder produced the data.
 */
using System.Collections.Generic;

using Codice.Client.Commands;
using Codice.Client.Common;

using PlasticGui.Diff;
using PlasticGui.Diff.Annotate;

namespace PlasticGui.WorkspaceWindow.CodeReview.ReviewChanges.Type
{
    public class ShowDiffsData
    {
        public List<ClientDiff> Diffs;
        public BranchResolver BranchResolver;
        public DiffViewObjectMetadata Metadata;
        public WindowsParametersInfo WindowsParameters;

        /// <summary>
        /// Filled only by the Windows builds of the calculators: an annotate loader for the diffed
        /// object and the code review differences set.
        /// </summary>
        public class WindowsParametersInfo
        {
            public IDiffAnnotateLoader<Codice.CM.Client.Gui.DiffAnnotation> AnnotateLoader;
            public DiffViewDifferencesSet DifferencesSet;
        }
    }
}
