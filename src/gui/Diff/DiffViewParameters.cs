/*
 * A plain field holder for a diff view: both sides' text, comparison method and encoding,
 * reviewed-object metadata, action executors, annotate loaders and the selected item, with no
 * field set by default.
 */
using Codice.CM.Client.Gui;
using Codice.Client.Commands;
using PlasticGui.Diff.Annotate;

namespace PlasticGui.Diff
{
    public class DiffViewParameters
    {
        public string LeftContent;
        public string RightContent;
        public string ComparisonMethod;
        public string TextEncoding;

        public DiffViewObjectMetadata ReviewedObjectMetadata;

        public IDiffActionsExecutor DiffActionsExecutor;
        public IExternalDiffExecutor ExternalDiffExecutor;
        public IDiffReviewActionsExecutor DiffReviewActionsExecutor;

        public IAnnotateLoader<AnnotatedLine> ContentAnnotateLoader;
        public IDiffAnnotateLoader<DiffAnnotation> DiffAnnotateLoader;

        public DiffViewEntryDescriptor SelectedItem;
    }
}
