/*
 * Chooses the viewer surface for a DiffViewerData. With no left side only the message is shown;
 * with no right side a single content view appears; otherwise both sides are shown as a diff. The
 * image views are used when the preview generator factory supports the data's extension.
 * FromAsyncData builds the data in the background with a ThreadWaiter and on completion either
 * shows the exception or passes the result to FromData.
 */
using System;

using Codice.CM.Client.Differences.Graphic;
using Codice.Client.BaseCommands.Differences;
using Codice.Client.Common;
using Codice.Client.Common.Threading;

namespace PlasticGui.Diff
{
    public class ShowDiffViewerData
    {
        /// <summary>
        /// Callbacks the UI implements. FromData calls exactly one of them for each non-null data
        /// object.
        /// </summary>
        public interface IDiffViewer
        {
            void ShowContentControl(DiffViewerData data);
            void ShowDiffControl(DiffViewerData data);
            void ShowImageContentControl(DiffViewerData data);
            void ShowImageDiffControl(DiffViewerData data);
            void ShowMessage(string message);
        }

        readonly IPreviewGeneratorFactory mPreviewGeneratorFactory;
        readonly IDiffViewer mDiffViewer;

        public ShowDiffViewerData(
            IPreviewGeneratorFactory previewGeneratorFactory,
            IDiffViewer diffViewer)
        {
            mPreviewGeneratorFactory = previewGeneratorFactory;
            mDiffViewer = diffViewer;
        }

        public void FromAsyncData(Func<DiffViewerData> getDiffViewerData)
        {
            // Set by the background delegate and read by the completion delegate once the work has
            // finished.
            DiffViewerData diffData = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                delegate
                {
                    diffData = getDiffViewerData();
                },
                delegate
                {
                    // When getDiffViewerData throws, the exception is displayed and no viewer
                    // method is called.
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);

                        return;
                    }
                    FromData(diffData);
                }
            );
        }

        public void FromData(DiffViewerData data)
        {
            // Null data shows nothing and leaves the viewer as it is.
            if (data == null)
                return;

            // A missing left side is checked first, so data with neither side shows only its
            // message.
            if (data.Left == null)
            {
                mDiffViewer.ShowMessage(data.Message);
                return;
            }

            if (data.Right == null)
            {
                ShowContent(data);
                return;
            }

            ShowDiff(data);
        }

        void ShowContent(DiffViewerData data)
        {
            // The choice between image and text views depends only on the extension and the
            // factory, not on the content.
            if (SupportedImageDiffFormats.IsSupportedExtension(data.Extension, mPreviewGeneratorFactory))
            {
                mDiffViewer.ShowImageContentControl(data);
                return;
            }

            mDiffViewer.ShowContentControl(data);
        }

        void ShowDiff(DiffViewerData data)
        {
            // Uses the same extension check as ShowContent, so image data gets the image diff
            // rather than the text diff.
            if (SupportedImageDiffFormats.IsSupportedExtension(data.Extension, mPreviewGeneratorFactory))
            {
                mDiffViewer.ShowImageDiffControl(data);
                return;
            }

            mDiffViewer.ShowDiffControl(data);
        }
    }
}
