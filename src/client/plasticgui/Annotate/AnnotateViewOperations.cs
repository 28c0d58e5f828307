/*
 * Drives the annotate view: loading annotations for a revision, moving back and forward through
 * revisions already shown, and recomputing the metadata column or persisting its options. Refresh
 * shows progress, sets the title and records history on the calling side. It then fetches the
 * annotated lines, builds their metadata and joins their content inside a ThreadWaiter. In the
 * completion step it hides progress and fills the view unless an exception occurred. The view is
 * reached only through IAnnotateView.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

using Codice.Client.Commands;
using Codice.Client.Common.Threading;
using Codice.CM.Client.Gui;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.Annotate
{
    public static class AnnotateViewOperations
    {
        /// <summary>
        /// Steps back in history and reloads the view at that revision, keeping the current
        /// repository, paths and local path; does nothing at the start of the history.
        /// </summary>
        public static void NavigateBack(
            IAnnotateView annotateView,
            AnnotateViewParams viewParams,
            NavigationList<RevisionInfo> navigationHistory)
        {
            if (!navigationHistory.CanNavigateBack())
                return;

            AnnotateViewParams annotateParentRevisionParams =
                new AnnotateViewParams(
                    viewParams.RepSpec,
                    navigationHistory.NavigateBack(),
                    viewParams.CmPath,
                    viewParams.LocalPath);

            // Passes false for bAddRevToHistory, since the revision came from the history itself.
            annotateView.Refresh(annotateParentRevisionParams, false);
        }

        public static void NavigateForward(
            IAnnotateView annotateView,
            AnnotateViewParams viewParams,
            NavigationList<RevisionInfo> navigationHistory)
        {
            if (!navigationHistory.CanNavigateForward())
                return;

            AnnotateViewParams annotateParentRevisionParams =
                new AnnotateViewParams(
                    viewParams.RepSpec,
                    navigationHistory.NavigateForward(),
                    viewParams.CmPath,
                    viewParams.LocalPath);

            annotateView.Refresh(annotateParentRevisionParams, false);
        }

        /// <summary>
        /// Loads and shows the annotations of revInfo. The title and history are updated before the
        /// load starts, so they already reflect the requested revision even if loading then fails.
        /// </summary>
        public static void Refresh(
            WorkspaceInfo wkInfo,
            RepositorySpec repSpec,
            RevisionInfo revInfo,
            string cmPath,
            string localPath,
            string comparisonMethod,
            string encoding,
            AnnotateMetadataOptions metadataOptions,
            IProgressControls progressControls,
            IAnnotateView annotateView,
            NavigationList<RevisionInfo> navigationHistory,
            bool bAddRevToHistory)
        {
            progressControls.ShowProgress(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.LoadingAnnotations));

            // Title pattern is item@cs:changeset@repository@server, e.g.
            // "Foo.cs@cs:42@myrepo@localhost:8087".
            annotateView.UpdateTitle(string.Format(
                "{0}@cs:{1}@{2}@{3}",
                GetItemName(cmPath),
                revInfo.Changeset,
                repSpec.Name,
                repSpec.Server));

            if (bAddRevToHistory)
                navigationHistory.AddHistory(revInfo);

            AnnotateViewData data = new AnnotateViewData();

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    // The file extension is taken from the repository path and passed with the
                    // local path, comparison method and encoding to the annotate call.
                    data.AnnotatedLines = Plastic.API.GetAnnotations(
                        wkInfo, repSpec, revInfo,
                        Path.GetExtension(cmPath), localPath, comparisonMethod, encoding);

                    // Metadata is built in the same work step, so the view receives content and
                    // metadata together.
                    data.Metadata = Metadata.Get(data.AnnotatedLines, metadataOptions);

                    // The file text is rebuilt by concatenating each line's content with no
                    // separator added.
                    data.Content = string.Concat(data.AnnotatedLines.Select(
                        line => line.AnnotateInfo.Content));
                },
                /*afterOperationDelegate*/ delegate
                {
                    // Progress is hidden and navigation buttons are refreshed whether or not the
                    // load failed; on failure the exception is shown and the view is left
                    // unfilled.
                    progressControls.HideProgress();

                    annotateView.UpdateNavigationButtons();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    annotateView.Fill(data);
                });
        }

        /// <summary>
        /// Returns the last segment after the final "/", e.g. "/src/lib/Foo.cs" gives "Foo.cs"; a
        /// path with no "/" is returned whole.
        /// </summary>
        static string GetItemName(string cmPath)
        {
            if (cmPath.IndexOf("/") < 0) return cmPath;

            int nIndex = cmPath.LastIndexOf("/");

            return cmPath.Substring(
                nIndex + 1, cmPath.Length - nIndex - 1);
        }

        /// <summary>
        /// Computes the metadata column and persists its display options.
        /// </summary>
        public static class Metadata
        {
            /// <summary>
            /// Recomputes metadata for lines already loaded and fills only the metadata part of the
            /// view, or shows the exception if the work failed. The waiter is created with
            /// METADATA_RECALCULATION_TIMEOUT_MS.
            /// </summary>
            public static void Refresh(
                List<AnnotatedLine> annotatedLines,
                AnnotateMetadataOptions options,
                IAnnotateView annotateView)
            {
                AnnotateMetadata metadata = null;

                IThreadWaiter waiter = ThreadWaiter.GetWaiter(
                    METADATA_RECALCULATION_TIMEOUT_MS);

                waiter.Execute(
                    delegate
                    {
                        metadata = Get(annotatedLines, options);
                    },
                    delegate
                    {
                        if (waiter.Exception != null)
                        {
                            ExceptionsHandler.DisplayException(waiter.Exception);
                            return;
                        }

                        annotateView.FillMetadata(metadata);
                    });
            }

            /// <summary>
            /// Combines the formatted column text and longest-line details with one color region
            /// per line.
            /// </summary>
            internal static AnnotateMetadata Get(
                List<AnnotatedLine> annotatedLines,
                AnnotateMetadataOptions metadataOptions)
            {
                int longestLineIndex;
                string longestMetadataLineContent;

                string metadataContent = AnnotateMetadataFormatter.GetContent(
                    annotatedLines,
                    metadataOptions,
                    out longestLineIndex,
                    out longestMetadataLineContent);

                return new AnnotateMetadata
                {
                    Content = metadataContent,
                    LongestLineIndex = longestLineIndex,
                    LongestLineContent = longestMetadataLineContent,
                    Regions = AnnotateMetadataDrawingInfo.CalculateRegions(annotatedLines)
                };
            }

            public static class Options
            {
                /// <summary>
                /// Reads the fields and branch name mode from the GUI configuration as integers and
                /// casts them to the flag and mode enums.
                /// </summary>
                public static AnnotateMetadataOptions Load()
                {
                    return new AnnotateMetadataOptions
                    {
                        Fields = (AnnotateFields) PlasticGuiConfig.Get().
                            Configuration.AnnotateMetadataFields,
                        BranchNameMode = (AnnotateBranchNameMode)PlasticGuiConfig.Get().
                            Configuration.AnnotateBranchNameMode
                    };
                }

                /// <summary>
                /// Writes both settings back as integers, then saves the configuration.
                /// </summary>
                public static void Save(AnnotateMetadataOptions options)
                {
                    PlasticGuiConfig.Get().Configuration.AnnotateMetadataFields =
                        (int) options.Fields;
                    PlasticGuiConfig.Get().Configuration.AnnotateBranchNameMode =
                        (int) options.BranchNameMode;
                    PlasticGuiConfig.Get().Save();
                }
            }
        }

        /// <summary>
        /// View callbacks used by these operations: title and navigation updates, re-annotating
        /// with given params, filling full data or only metadata, and reporting the current line
        /// and column.
        /// </summary>
        public interface IAnnotateView
        {
            void UpdateTitle(string title);

            void UpdateNavigationButtons();

            void Refresh(AnnotateViewParams viewParams, bool bAddRevToHistory);

            void Fill(AnnotateViewData data);

            void FillMetadata(AnnotateMetadata metadata);
            
            int GetCurrentLine();

            int GetCurrentColumn();
        }

        const int METADATA_RECALCULATION_TIMEOUT_MS = 10;
    }
}
