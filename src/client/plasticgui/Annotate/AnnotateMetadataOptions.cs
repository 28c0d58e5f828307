/*
 * Pairs the enabled metadata fields with the branch name display mode.
 */
using Codice.Client.Commands;
using Codice.CM.Client.Gui;

namespace PlasticGui.WorkspaceWindow.Annotate
{
    public class AnnotateMetadataOptions
    {
        public AnnotateFields Fields;
        public AnnotateBranchNameMode BranchNameMode;
    }
}
