/*
 * Defines the click actions attached to semantic diff icons: a base type with a label and an
 * Execute that does nothing, an action that moves a navigator to a line, and an action that opens
 * a side-by-side diff of two declarations. DiffCodeAction builds its diff data inside a waiter: it
 * prints each declaration's header, takes its text and writes both through BuildDiffViewerData. A
 * completion callback then either displays the exception or passes the data to the injected
 * IXDiffLauncher. Each action's label is fixed once, in its constructor.
 */
using Codice.CM.SemanticMerge;
using Codice.Tree;
using Codice.CM.Client.Differences;
using Codice.CM.Client.Differences.Graphic;

using Codice.Client.Common;
using Codice.Client.Common.Threading;

using MergetoolGui;

namespace XDiffGui.Semantic
{
    public class DiffIconAction
    {
        /// <summary>
        /// Label text for the action; each subclass constructor sets it.
        /// </summary>
        public string Action;
        public virtual void Execute() { }
    }

    class GoToMovedCodeAction : DiffIconAction
    {
        readonly IDifferencesNavigator mNavigator;
        readonly int mTargetLine;

        public GoToMovedCodeAction(IDifferencesNavigator navigator, int targetLine)
        {
            mNavigator = navigator;
            mTargetLine = targetLine;
            Action = MergetoolLocalization.GetString(MergetoolLocalization.Name.GoToMovedCodeAction);
        }

        public override void Execute()
        {
            // GetActions in DiffIconDraw passes a line that has already been mapped through
            // VirtualMappingIndex.GetLineIndex, so the navigator receives it unchanged.
            mNavigator.GoToLine(mTargetLine);
        }
    }

    public class DiffCodeAction : DiffIconAction
    {
        readonly Declaration mSrcDeclaration;
        readonly Declaration mDstDeclaration;
        readonly string mExtension;
        readonly IHeaderPrinter mHeaderPrinter;
        readonly ComparisonMethodTypes mComparisonMethod;
        readonly IXDiffLauncher mXDiffLauncher;

        internal DiffCodeAction(DiffIconType iconType, Declaration srcDeclaration, Declaration dstDeclaration, string extension, IHeaderPrinter headerPrinter, ComparisonMethodTypes comparisonMethod, IXDiffLauncher xDiffLauncher)
        {
            mSrcDeclaration = srcDeclaration;
            mDstDeclaration = dstDeclaration;
            mExtension = extension;
            mHeaderPrinter = headerPrinter;
            mComparisonMethod = comparisonMethod;
            mXDiffLauncher = xDiffLauncher;

            Action = GetActionText(iconType);
        }

        public override void Execute()
        {
            DiffViewerData diffViewerData = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                delegate
                {
                    // diffViewerData is assigned in this first delegate and read only in the
                    // completion delegate below, which is why it is captured as a local.
                    diffViewerData = BuildDiffViewerData.Build(
                        mHeaderPrinter.Print(mSrcDeclaration), mSrcDeclaration.GetText(),
                        mHeaderPrinter.Print(mDstDeclaration), mDstDeclaration.GetText(),
                        mExtension);
                },
                delegate
                {
                    // If header printing, text retrieval or file writing threw, diffViewerData was
                    // never assigned, so the method returns here instead of launching.
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    mXDiffLauncher.LaunchXDiff(diffViewerData, mComparisonMethod);
                });
        }

        /// <summary>
        /// Any Moved bit wins. For example, Changed|Moved gets the moved-code label and only
        /// Changed gets the changed-code label.
        /// </summary>
        static string GetActionText(DiffIconType iconType)
        {
            if (DiffIconTypesOperator.ContainsAny(iconType, DiffIconType.Moved))
                return MergetoolLocalization.GetString(MergetoolLocalization.Name.MovedCodeDiffAction);
            return MergetoolLocalization.GetString(MergetoolLocalization.Name.ChangedCodeDiffAction);
        }

        /// <summary>
        /// Lets the caller decide how the diff viewer is opened for the built data.
        /// </summary>
        public interface IXDiffLauncher
        {
            void LaunchXDiff(DiffViewerData data, ComparisonMethodTypes comparisonMethod);
        }
    }
}
