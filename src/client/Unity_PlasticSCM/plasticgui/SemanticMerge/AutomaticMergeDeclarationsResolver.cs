/*
 * Tries to settle semantic merge conflicts without the user and records each one it settles in
 * SolvedConflicts. MergeDeclarations first handles evil twin conflicts by comparing the formatted
 * full text of both tree nodes. It then handles modified-modified conflicts by running an
 * automatic 3-way merge on the declaration texts, first strictly and then ignoring end-of-line
 * whitespace. If both merges fail, it falls back to comparing formatted texts, followed by one
 * more strict merge whose result is re-indented. The formatter is optional: when it is null, the
 * evil twin pass and every formatting comparison are skipped. All resolutions go through one
 * shared ConflictsResolver.
 */
using System.Collections.Generic;

using Codice.Tree;
using static Codice.CM.SemanticMerge.TextComparer;

namespace Codice.CM.SemanticMerge
{
    internal class AutomaticMergeDeclarationsResolver
    {
        /// <summary>
        /// Null until MergeDeclarations first runs; each call replaces it with a new list, so
        /// results never carry over between calls.
        /// </summary>
        internal IList<Conflict> SolvedConflicts { get; private set; }

        /// <summary>
        /// tabSpaces is used when re-indenting merged text. formatter may be null, which turns off
        /// every formatting-based resolution.
        /// </summary>
        internal AutomaticMergeDeclarationsResolver(
            int tabSpaces, IFormatter formatter,
            IAutomatic3WayMergeExecutor automatic3WayMergeExecutor)
        {
            mConflictsResolver = new ConflictsResolver();
            mTabSpaces = tabSpaces;
            mFormatter = formatter;
            mAutomatic3WayMergeExecutor = automatic3WayMergeExecutor;
        }

        internal void MergeDeclarations(
            SemanticMergeResult mergeResult,
            TreeNode srcTree, TreeNode dstTree)
        {
            // Created before the early return, so callers get an empty list rather than a stale or
            // null one when nothing is unsolved.
            SolvedConflicts = new List<Conflict>();

            if (!mergeResult.HasUnsolvedConflicts())
                return;

            // Evil twins are handled before modified-modified conflicts, and only when the merge
            // result still reports unsolved conflicts.
            MergeEvilTwinConflicts(mergeResult, srcTree, dstTree);
            MergeModifiedModifiedConflicts(mergeResult);
        }

        void MergeEvilTwinConflicts(SemanticMergeResult mergeResult, TreeNode srcTree, TreeNode dstTree)
        {
            if (mFormatter == null)
                return;

            foreach (Conflict conflictItem in mergeResult.EvilTwins)
            {
                // The cast assumes every item in EvilTwins is an EvilTwinConflict; any other type
                // throws InvalidCastException.
                EvilTwinConflict conflict = (EvilTwinConflict)conflictItem;

                if (conflict.IsResolved())
                    continue;

                // Moved evil twins are left for the user.
                if (conflict.IsMovedEvilTwin)
                    continue;

                TrySolveEvilTwinConflictFormattingDeclarations(
                    conflict, srcTree, dstTree);
            }
        }

        void MergeModifiedModifiedConflicts(SemanticMergeResult mergeResult)
        {
            foreach (Conflict conflictItem in mergeResult.ModifiedModified)
            {
                ModifiedModifiedConflict conflict = (ModifiedModifiedConflict)conflictItem;

                if (conflict.IsResolved())
                    continue;

                // The 3-way merge executor is tried before any formatter comparison. A conflict it
                // solves is not checked again.
                if (TrySolveMergeExternalMergeTool(conflict))
                    continue;

                // With no formatter, a conflict that the 3-way merge could not solve stays
                // unresolved.
                if (mFormatter == null)
                {
                    continue;
                }

                TrySolveMergeFormattingDeclarations(conflict);
            }
        }

        /// <summary>
        /// Runs a strict RecognizeAll merge first. Only if that fails does it retry with
        /// IgnoreEolWhitespace. It returns false when both attempts fail.
        /// </summary>
        bool TrySolveMergeExternalMergeTool(
            Conflict conflict)
        {
            bool bIgnoreFormatChanges = false;

            string resultText;
            bool bSolvedConflict = AutomaticConflict3WayMergeExecutor.TryGetResultText(
                conflict, bIgnoreFormatChanges, mAutomatic3WayMergeExecutor, out resultText);

            if (!bSolvedConflict)
            {
                bIgnoreFormatChanges = true;

                bSolvedConflict = AutomaticConflict3WayMergeExecutor.TryGetResultText(
                    conflict, true, mAutomatic3WayMergeExecutor, out resultText);

                if (!bSolvedConflict)
                {
                    return false;
                }
            }

            // After a whitespace-ignoring merge, the text may mix the layouts of both sides, so it
            // is reformatted as a whole document. It is then re-indented to the destination
            // declaration, with an empty end-of-line so nothing is wrapped around it. Without a
            // formatter, the merged text is used as it is.
            if (bIgnoreFormatChanges && mFormatter != null)
            {
                resultText = FixResultText(
                    conflict.DstDiff.Declaration, 
                    mFormatter.FormatDocument(resultText),
                    string.Empty, mTabSpaces);
            }

            ResolveConflict(conflict, resultText);
            return true;
        }

        /// <summary>
        /// Strict merge only. The result gets the destination declaration's own line ending added
        /// at both ends and is re-indented to match it.
        /// </summary>
        bool TrySolveMergeExternalMergeToolIncludingFormatChanges(
            ModifiedModifiedConflict conflict)
        {
            string resultText;
            bool bSolvedConflict = AutomaticConflict3WayMergeExecutor.TryGetResultText(
                conflict, false, mAutomatic3WayMergeExecutor, out resultText);

            if (!bSolvedConflict)
            {
                return false;
            }

            Declaration declaration = conflict.DstDiff.Declaration;

            resultText = FixResultText(
                declaration, resultText, GetDeclarationEndOfLine(declaration), mTabSpaces);

            ResolveConflict(conflict, resultText);

            return true;
        }

        bool TrySolveMergeFormattingDeclarations(
            Conflict conflict)
        {
            string srcDeclarationText = conflict.SrcDiff.Declaration.GetTextForMergeResolution();
            string dstDeclarationText = conflict.DstDiff.Declaration.GetTextForMergeResolution();

            string formattedSrcDeclarationText = mFormatter.Format(srcDeclarationText);
            string formattedDstDeclarationText = mFormatter.Format(dstDeclarationText);

            // The sides differ only in formatting, so the destination's original unformatted text
            // is kept as the result.
            if (formattedSrcDeclarationText == formattedDstDeclarationText)
            {
                ResolveConflict(conflict, dstDeclarationText);
                return true;
            }

            // Formatting equality can settle any conflict, but the final merge attempt needs a
            // ModifiedModifiedConflict.
            if (!(conflict is ModifiedModifiedConflict))
                return false;

            return TrySolveMergeExternalMergeToolIncludingFormatChanges(conflict as ModifiedModifiedConflict);
        }

        bool TrySolveEvilTwinConflictFormattingDeclarations(
            EvilTwinConflict conflict, TreeNode srcTree, TreeNode dstTree)
        {
            // Nodes are looked up by declaration Id in each side's tree. A missing node would make
            // the GetFullText calls below fail.
            TreeNode srcNode = TreeNodeFinder.FindNode(conflict.SrcDiff.Declaration.Id, srcTree);
            TreeNode dstNode = TreeNodeFinder.FindNode(conflict.DstDiff.Declaration.Id, dstTree);

            string formattedSrcDeclarationText = mFormatter.Format(srcNode.GetFullText());
            string formattedDstDeclarationText = mFormatter.Format(dstNode.GetFullText());

            if (formattedSrcDeclarationText == formattedDstDeclarationText)
            {
                // Evil twins that match after formatting are resolved by keeping the destination
                // and marking the conflict as automatic.
                ResolveConflict(conflict);
                return true;
            }

            return false;
        }

        void ResolveConflict(Conflict conflict, string resultText)
        {
            mConflictsResolver.Resolve(conflict, ResolveConflictAction.AutoMerge, resultText);
            SolvedConflicts.Add(conflict);
        }

        void ResolveConflict(EvilTwinConflict conflict)
        {
            mConflictsResolver.Resolve(conflict, ResolveConflictAction.KeepDestination, string.Empty);
            conflict.SetAutomatic();
            SolvedConflicts.Add(conflict);
        }

        /// <summary>
        /// The indentation is measured from the merged text against the declaration's original text
        /// before any line endings are added. Example: with endOfLine "\r\n" and resultText "int
        /// a;", the text becomes "\r\nint a;\r\n" and is then re-indented to that indent length.
        /// </summary>
        static string FixResultText(
            Declaration declaration, string resultText, string endOfLine, int tabSpaces)
        {
            Indentation indentation = IndentationFixer.GetIndent(resultText, declaration.Text, tabSpaces);

            resultText = endOfLine + resultText + endOfLine;

            return IndentationFixer.FixTextIndentation(
                resultText, indentation.IndentLength, tabSpaces);
        }

        /// <summary>
        /// "\r\n" is checked first because any text containing it also contains "\r" and "\n". Text
        /// with no line break falls through to "\n".
        /// </summary>
        static string GetDeclarationEndOfLine(Declaration declaration)
        {
            string text = declaration.GetText();
            if (text.Contains(EOL_RN))
                return EOL_RN;
            return text.Contains(EOL_R) ? EOL_R : EOL_N;
        }

        /// <summary>
        /// Shared by every resolution so all conflicts are resolved through the same resolver
        /// instance.
        /// </summary>
        readonly ConflictsResolver mConflictsResolver;
        readonly IFormatter mFormatter;
        readonly int mTabSpaces;
        readonly IAutomatic3WayMergeExecutor mAutomatic3WayMergeExecutor;

        const string EOL_RN = "\r\n";
        const string EOL_N = "\n";
        const string EOL_R = "\r";
    }
}
