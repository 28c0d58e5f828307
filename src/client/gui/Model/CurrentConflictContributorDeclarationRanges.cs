/*
 * Holds the current conflict's declaration line ranges for painting: one for source, one for
 * destination and two for the base, which the border updater paints onto the same base text box,
 * skipping any that are null.
 */
using XDiffGui.Semantic;

namespace Codice.CM.SemanticMerge.Gui.Model
{
    public class CurrentConflictContributorDeclarationRanges
    {
        public DeclarationRange Source { get; private set; }

        public DeclarationRange BaseFromSource { get; private set; }
        public DeclarationRange BaseFromDestination { get; private set; }

        public DeclarationRange Destination { get; private set; }

        public CurrentConflictContributorDeclarationRanges(
            DeclarationRange srcRange,
            DeclarationRange baseFromSrcRange,
            DeclarationRange baseFromDstRange,
            DeclarationRange dstRange)
        {
            Source = srcRange;
            BaseFromSource = baseFromSrcRange;
            BaseFromDestination = baseFromDstRange;
            Destination = dstRange;
        }
    }
}
