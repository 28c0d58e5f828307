/*
 * Looks up localized texts of the semantic diff and merge UI by enum key and formats them with
 * optional arguments. Each Name member's identifier is the key into the texts loaded from
 * SemanticLocalization.txt, so renaming a member changes the key it looks up.
 */
using PlasticGui;

namespace Codice.CM.SemanticMerge.Gui
{
    public static class SemanticLocalization
    {
        /// <summary>
        /// The exact spelling of every member is its lookup key, so each member needs an entry of
        /// that name in the texts file.
        /// </summary>
        public enum Name
        {
            About,
            Added,
            Base,
            Changed,
            ChangesToBeSaved,
            CheckConfigurationBeforeMerging,
            Configuration,
            ConflictResolvedNotAutomatically,
            ConflictsToBeResolved,
            ContributorNameDestination,
            ContributorNameSource,
            Deleted,
            DescriptionConcatenation,
            Destination,
            DifftoolNotLaunchMsg,
            DstFilesBaseFilesMismatch,
            EmptyExternalToolMessage,
            ExecuteExternalToolError,
            ExecuteExternalToolErrorMessage,
            GroupUnchanged,
            HideUnchanged,
            ItemDown,
            ItemUp,
            KeepBoth,
            KeepDestination,
            KeepSource,
            Merge,
            MergeSaveResult,
            MergeToolMenuSave,
            MissingDiffToolText,
            Moved,
            MultiFileBaseParentChanged,
            MultiFileParentChanged,
            MultifileCurrentFilePanel,
            NoResultFileForMerge,
            NoValidDstFiles,
            NoValidEncoding,
            NoValidTabSpaces,
            NullParent,
            PerformManualConflictResolutionAgainAfterRestart,
            PositionChanged,
            /// <summary>
            /// Singular and plural forms are separate keys; the caller picks which one to request.
            /// </summary>
            PositionChangedPlural,
            Rename,
            RenamedText,
            RootParent,
            SemanticDiffLabel,
            SemanticDstDiffTab,
            SemanticExplainMoveMove,
            SemanticPendingConflictsTabLabel,
            SemanticSrcDiffTab,
            SemanticToolTipBaseFileSelection,
            SemanticToolTipDiffRestrart,
            SemanticToolTipDiffTool,
            SemanticToolTipDiffToolSelection,
            SemanticToolTipDiffToolZoomIn,
            SemanticToolTipDiffToolZoomOut,
            SemanticToolTipDstFileSelection,
            SemanticToolTipMergeInfo,
            SemanticToolTipMergeRestart,
            SemanticToolTipMergeToolSelection,
            SemanticToolTipProcessAllMerges,
            SemanticToolTipRunTextDiff,
            SemanticToolTipRunTextMerge,
            SemanticToolTipSrcFileSelection,
            ShowUnchanged,
            SilentWithoutAutomatic,
            Source,
            TwoWayMerge,
            VisualDiffControl
        }

        /// <summary>
        /// args fill the placeholders of the looked-up text; with no args the text comes back as
        /// loaded.
        /// </summary>
        public static string GetString(Name name, params object[] args)
        {
            return mTexts.GetString(name.ToString(), args);
        }

        /// <summary>
        /// Static field: created once before first use and shared by every GetString call.
        /// </summary>
        static readonly LocalizationTexts mTexts = new LocalizationTexts("SemanticLocalization.txt");
    }
}
