/*
 * Reports diff-view usage events through TrackEvent.Async. Each public method passes a lambda
 * rather than a built event, so the payload is produced when that delegate is invoked. The payload
 * is "extension=" plus the viewer's extension, followed by counts separated by colons. The event
 * name is chosen in this order: binary diff, line diff, multi-file semantic diff, then plain
 * semantic diff.
 */
using CodiceApp.EventTracking.Plastic;

using Codice.CM.SemanticMerge;
using Codice.CM.Client.Differences.Graphic;

namespace XDiffGui
{
    public static class TrackDiffEvent
    {
        public static void FileDiff(DiffViewerData diffViewerData, bool isSemanticDiff, DiffCalculator.Result result)
        {
            TrackEvent.Async(
                EventType.PlasticGUIEvent,
                diffViewerData.GetCloudOrganization,
                () => GetFileDiffEvent(diffViewerData, isSemanticDiff, result));
        }

        public static void ImageDiff(DiffViewerData diffViewerData)
        {
            TrackEvent.Async(
                EventType.PlasticGUIEvent,
                diffViewerData.GetCloudOrganization,
                () => GetImageDiffEvent(diffViewerData));
        }

        /// <summary>
        /// The binary check comes first and returns before result is read. For example, a line diff
        /// of extension "cs" with 3 left regions and 1 xdiff icon gives
        /// "extension=cs:diffCount=3:xdiffCount=1".
        /// </summary>
        static EventWithExtraInfo GetFileDiffEvent(DiffViewerData diffViewerData, bool isSemanticDiff, DiffCalculator.Result result)
        {
            string commonProps = "extension=" + diffViewerData.Extension;

            if (diffViewerData.IsBinaryDiff)
            {
                return new EventWithExtraInfo(
                    EventName.FileBinaryDiff,
                    commonProps
                    );
            }

            // The xdiff icon count is reported for both line and semantic diffs.
            int xdiffCount = result.DiffDrawingInfo.MoveInfo.XDiffIcons.Count;

            if (!isSemanticDiff)
            {
                // Only the left-side regions are counted.
                int lineDiffCount = result.DiffDrawingInfo.DiffRegions.Left.Count;
                return new EventWithExtraInfo(
                    EventName.FileLineDiff,
                    string.Format("{0}:diffCount={1}:xdiffCount={2}", commonProps, lineDiffCount, xdiffCount)
                    );
            }

            // Only the Moved entries of the semantic result are counted.
            int semanticDiffCount = result.SemanticDiffInfo.DiffResult.Moved.Count;
            if (IsMultifile(result))
            {
                return new EventWithExtraInfo(
                    EventName.FileMultiSemanticDiff,
                    string.Format("{0}:semanticDiffCount={1}:xdiffCount={2}", commonProps, semanticDiffCount, xdiffCount)
                    );
            }

            return new EventWithExtraInfo(
                EventName.FileSemanticDiff,
                string.Format("{0}:semanticDiffCount={1}:xdiffCount={2}", commonProps, semanticDiffCount, xdiffCount)
                );
        }

        static EventWithExtraInfo GetImageDiffEvent(DiffViewerData diffViewerData)
        {
            string commonProps = "extension=" + diffViewerData.Extension;

            return new EventWithExtraInfo(
                EventName.ImageDiff,
                commonProps
                );
        }

        /// <summary>
        /// Returns false when there is no semantic info, and stops at the first moved entry that
        /// spans several files.
        /// </summary>
        static bool IsMultifile(DiffCalculator.Result result)
        {
            if (result.SemanticDiffInfo == null)
                return false;

            foreach (DiffChanged diff in result.SemanticDiffInfo.DiffResult.Moved)
            {
                if (diff.IsMultiFile())
                    return true;
            }
            return false;
        }
    }
}
