/*
 * Carries an annotate result to the view: the annotated lines, their joined text and the computed
 * metadata.
 */
using System.Collections.Generic;
using Codice.Client.Commands;

namespace PlasticGui.WorkspaceWindow.Annotate
{
    public class AnnotateViewData
    {
        public List<AnnotatedLine> AnnotatedLines;
        public string Content;
        public AnnotateMetadata Metadata;
    }
}
