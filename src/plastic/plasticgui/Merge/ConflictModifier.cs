/*
 * Keeps a three-way merge result consistent as contributor text is selected or deselected and as
 * lines are typed into or deleted from the result. The central shared state is mMapping, four
 * parallel lists (Src, Base, Dst, Result) holding one entry per aligned virtual row: 0 marks a
 * padding row, and any other value is a 1-based real line number. Every public entry point follows
 * the same path. It edits the result text box through IResultTextBoxModifier or receives an edit
 * already made, then rewrites the mapping. Next it moves conflict and contributor virtual/real
 * ranges and the highlighted regions. It also shifts the indices in mRemovedResultLines, and
 * finally hands regions and mapping to the drawing listener.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using Codice.CM.Client.Differences;
using Codice.CM.Client.Differences.Graphic;
using Codice.CM.Client.Differences.Merge;
using Codice.CM.Common;
using Codice.CM.Common.Merge;

namespace MergetoolGui.Merge
{
    /// <summary>
    /// Most helpers shift stored positions by a signed count, so the same routines serve insertion
    /// (positive) and removal (negative); callers must pass consistent virtual and real counts or
    /// conflicts drift out of line with mMapping.
    /// </summary>
    public class ConflictModifier
    {
        /// <summary>
        /// Only the references are stored, so the caller's lists (conflicts, regions, removed
        /// lines) and the mapping object are mutated in place and the caller sees every change.
        /// </summary>
        public ConflictModifier(
            List<ConflictManagerInfo> conflicts,
            MergeVirtualLinesMapping mapping,
            TextFile srcFile,
            TextFile baseFile,
            TextFile dstFile,
            IResultTextBoxModifier resultTextBoxModifier,
            IResultDrawingInfoChangeListener resultDrawingInfoChangeListener,
            List<ColorTextRegion> resultRegions,
            List<int> removedResultLines)
        {
            mConflicts = conflicts;
            mMapping = mapping;
            mSrcFile = srcFile;
            mBaseFile = baseFile;
            mDstFile = dstFile;
            mResultTextBoxModifier = resultTextBoxModifier;
            mResultDrawinInfoChangeListener = resultDrawingInfoChangeListener;
            mResultRegions = resultRegions;
            mRemovedResultLines = removedResultLines;
        }

        #region Public Methods

        /// <summary>
        /// The contributor's text is inserted at, or removed from, the end of currentConflict's
        /// result range, and then the listener is told to redraw.
        /// </summary>
        public void SelectContributor(bool select, ContributorManagerInfo contributor, ConflictManagerInfo currentConflict)
        {
            if (select)
            {
                AddContributorText(currentConflict, contributor);
            }
            else
            {
                RemoveContributorText(currentConflict, contributor);
            }

            UpdateResultTextBox();
        }

        /// <summary>
        /// Bookkeeping only: no text is inserted here. The mapping gains numRealLines rows whose
        /// Result values start at the 1-based initialRealLine. The other lists get padding zeros.
        /// Conflicts, regions and removed-line markers are then moved to match.
        /// </summary>
        public void AddLinesInResult(int initialVirtualLine, int numRealLines, int initialRealLine)
        {
            AddLinesToMappings(initialVirtualLine, numRealLines, initialRealLine);

            ConflictManagerInfo conflictFound;
            // A line inside a conflict makes that conflict grow. Outside any conflict, everything
            // positioned after the line is pushed down instead.
            bool isInConflict = IsInConflict(initialVirtualLine, out conflictFound);
            if (isInConflict)
            {
                AddLinesInConflict(conflictFound, initialVirtualLine, numRealLines);
            }
            else
            {
                // Each new real line also creates one virtual row, so the same count shifts both
                // the virtual and the real positions of later conflicts.
                UpdateConflicts(initialVirtualLine, initialRealLine, numRealLines, numRealLines);
                UpdateDiffRegions(initialRealLine, numRealLines);
            }

            // Removed-line markers are kept as 0-based text box indices, hence the 1-based real
            // line minus one.
            UpdateRemovedResultLines(initialRealLine - 1, numRealLines);

            UpdateResultTextBox();
        }

        /// <summary>
        /// Bookkeeping for numRealLines real result lines removed starting at the first real line
        /// at or after initialVirtualLine. Conflicts that overlap the range are trimmed, and
        /// conflicts wholly after it are shifted up.
        /// </summary>
        public void RemoveLinesInResult(int initialVirtualLine, int numRealLines)
        {
            // initialVirtualLine may point at a padding row, so the scan moves forward to the
            // first row that actually holds a real line.
            int initialRealLine = ObtainFirstRealLineAfter(mMapping.Result, initialVirtualLine);
            int endRealLine = initialRealLine + (numRealLines - 1);

            // A snapshot of Result taken before rows are zeroed or dropped.
            // UpdateContributorRemoved needs the old real numbers to decide whether a
            // contributor's whole span was deleted.
            List<int> virtualMapping = new List<int>(mMapping.Result.Count);
            foreach (int b in mMapping.Result)
            {
                virtualMapping.Add(b);
            }

            ArrayList virtualLinesRemoved;
            // virtualLinesRemoved receives the pre-removal indices of rows dropped entirely, which
            // is the same coordinate system the conflicts and contributors still use at this
            // point.
            int numVirtualLinesRemoved = RemoveLinesFromMappings(
                initialVirtualLine, numRealLines, out virtualLinesRemoved);

            // Example: removing 3 real lines from virtual row 10, where 2 rows are dropped
            // outright, gives an end of 10 - 2 + 3 = 11 in the shrunk mapping.
            int endVirtualLine = (initialVirtualLine - numVirtualLinesRemoved) + numRealLines;

            int lastConflictVirtualLine, lastConflictRealLine;
            UpdateInvolvedConflicts(
                initialRealLine, endRealLine,
                out lastConflictVirtualLine, out lastConflictRealLine,
                virtualMapping, virtualLinesRemoved);

            // Conflicts overlapping the range were already trimmed by UpdateInvolvedConflicts.
            // Moving both end markers past the last such conflict keeps the following
            // UpdateConflicts from shifting it a second time. The -1 defaults leave the ends
            // unchanged when nothing overlapped.
            if (lastConflictRealLine >= endRealLine)
                endRealLine = lastConflictRealLine + 1;

            if (lastConflictVirtualLine >= endVirtualLine)
                endVirtualLine = lastConflictVirtualLine + 1;

            UpdateConflicts(
                endVirtualLine, endRealLine,
                -numVirtualLinesRemoved, -numRealLines);

            UpdateDiffRegions(endRealLine, -numRealLines);

            // Markers inside the deleted range are dropped first. Only the survivors at or after
            // the start are then shifted up by the deleted count.
            RemoveRemovedResultLines(initialRealLine - 1, numRealLines);
            UpdateRemovedResultLines(initialRealLine - 1, -numRealLines);

            UpdateResultTextBox();
        }
        #endregion

        #region private methods

        /// <summary>
        /// Inserts the contributor's lines after the conflict's current result lines, grows the
        /// mapping, marks the contributor selected and records its new virtual span. Later
        /// conflicts are pushed down by the added virtual and real counts.
        /// </summary>
        private void AddContributorText(
            ConflictManagerInfo currentConflict,
            ContributorManagerInfo contributor)
        {
            // A base contributor with no real lines has nothing to insert, so the conflict is left
            // untouched.
            if (contributor.NumRealLines == 0 &&
                contributor.Type.Equals(ContributorTypes.Base))
                return;

            int newLines = AddContributorTextLines(currentConflict, contributor);

            // Nothing was inserted (for example an empty block list), so neither the mapping nor
            // the positions change.
            if (newLines == 0)
                return;

            int editVirtualInitial;
            int editVirtualEnd;
            // Must run after the text insert and before any position shift, because it reads the
            // conflict's current virtual and real ranges to decide where the new Result rows go.
            int numVirtualLinesAdded = UpdateConflictMapping(
                currentConflict, newLines, out editVirtualInitial, out editVirtualEnd);

            contributor.Selected = true;
            // Regions starting at or after the conflict's last result line move down by the
            // inserted count.
            UpdateDiffRegions(currentConflict.ResultEndPosition, newLines);

            bool initialVirtualIsEmpty = false;
            bool initialRealIsEmpty = false;
            // The decrement only matters when an empty conflict's initial position lies past its
            // end. Without it, UpdateConflict would see the conflict starting at or after
            // VirtualEndPosition + 1 and shift it wholesale. The end is instead grown explicitly
            // below and the initial position restored afterwards.
            if (currentConflict.NumVirtualLines == 0)
            {
                currentConflict.VirtualInitialPosition--;
                initialVirtualIsEmpty = true;
            }
            if (currentConflict.NumRealLines == 0)
            {
                currentConflict.ResultInitialPosition--;
                initialRealIsEmpty = true;
            }

            // Starting one past the conflict's end limits the shift to later conflicts and their
            // selected contributors.
            UpdateConflicts(
                currentConflict.VirtualEndPosition + 1,
                currentConflict.ResultEndPosition + 1,
                numVirtualLinesAdded,
                newLines);

            currentConflict.VirtualEndPosition += numVirtualLinesAdded;
            currentConflict.ResultEndPosition += newLines;

            if (initialVirtualIsEmpty)
                currentConflict.VirtualInitialPosition++;
            if (initialRealIsEmpty)
                currentConflict.ResultInitialPosition++;

            // The span computed by UpdateConflictMapping becomes the contributor's virtual range.
            // UpdateConflictRegions and later removal use it.
            contributor.VirtualInitialPosition = editVirtualInitial;
            contributor.VirtualEndPosition = editVirtualEnd;

            // Regions are recomputed from the updated mapping rather than shifted, since the
            // conflict's shape changed.
            UpdateConflictRegions(currentConflict);
        }

        /// <summary>
        /// Removes the contributor's result lines and their mapping rows, drops now-unneeded
        /// padding inside the conflict, and shrinks the conflict. Later contributors and conflicts
        /// are pulled up.
        /// </summary>
        private void RemoveContributorText(
            ConflictManagerInfo currentConflict,
            ContributorManagerInfo contributor)
        {
            if (contributor.NumRealLines == 0 &&
                contributor.Type.Equals(ContributorTypes.Base))
                return;

            // The result line count is read through mMapping.Result before anything is removed, so
            // it still reflects the lines about to go.
            int contributorRealLines = contributor.ObtainRealLinesInResult(
                mMapping.Result);

            // Must precede RemoveLinesFromMappings: it locates the text box lines through the
            // Result entries that the mapping removal zeroes.
            RemoveEditFileLines(contributor);

            int numVirtualLinesRemoved = RemoveLinesFromMappings(
                contributor.VirtualInitialPosition, contributorRealLines);

            contributor.Selected = false;

            // The conflict must keep enough virtual rows for its widest non-combination
            // contributor. Example: 5 virtual and 5 real rows, this contributor held 3, the widest
            // holds 4. The remaining real count is 2, and 4 > 2 gives 5 - 4 = 1 row to drop. Rows
            // already removed by RemoveLinesFromMappings are subtracted from that.
            int maxLinesConflict = SearchMaxLines(currentConflict, false);
            int maxLines = contributor.NumVirtualLines;
            if (maxLinesConflict > (currentConflict.NumRealLines - contributorRealLines))
            {
                maxLines = currentConflict.NumVirtualLines - Math.Max(
                    maxLinesConflict,
                    currentConflict.NumRealLines - contributorRealLines);
            }
            maxLines -= numVirtualLinesRemoved;

            if (maxLines > 0)
            {
                // CompressMappings reports the requested count, which is then added to the rows
                // already removed.
                numVirtualLinesRemoved += CompressMappings(
                    currentConflict.VirtualEndPosition - numVirtualLinesRemoved,
                    currentConflict.VirtualInitialPosition,
                    maxLines);
            }

            // Only selected contributors that start at or after this contributor's old end move up
            // by the removed row count.
            UpdateContributors(currentConflict,
                contributor.VirtualEndPosition, -numVirtualLinesRemoved);

            // The conflict's own end is adjusted just below, so the shift starts one past it and
            // affects later conflicts only.
            UpdateConflicts(currentConflict.VirtualEndPosition + 1,
                currentConflict.ResultEndPosition + 1,
                -numVirtualLinesRemoved, -contributorRealLines);

            currentConflict.VirtualEndPosition -= numVirtualLinesRemoved;
            currentConflict.ResultEndPosition -= contributorRealLines;

            // Called with the already-reduced end, so regions from the conflict's new last line
            // onward move up by the removed count.
            UpdateDiffRegions(currentConflict.ResultEndPosition,
                -contributorRealLines);
            UpdateConflictRegions(currentConflict);
        }

        private void RemoveEditFileLines(ContributorManagerInfo contributor)
        {
            int startLine = ObtainFirstRealLineAfter(mMapping.Result,
                contributor.VirtualInitialPosition);

            int endLine = ObtainFirstRealLineBefore(mMapping.Result,
                contributor.VirtualEndPosition);

            int numLines = endLine - startLine + 1;

            RemoveResultTextBoxLines(startLine - 1, numLines);
        }

        /// <summary>
        /// Picks the text source by contributor type and returns the number of result lines
        /// inserted at the conflict's result end. Source and Destination copy their own real range
        /// directly when it has no padding rows or the conflict is ModifiedDeleted. Otherwise they
        /// rebuild from the conflict's difference blocks.
        /// </summary>
        private int AddContributorTextLines(
            ConflictManagerInfo conflict,
            ContributorManagerInfo contributor)
        {
            int newLines = 0;

            switch (contributor.Type)
            {
                case ContributorTypes.Source:
                    if (contributor.NumRealLines == contributor.NumVirtualLines ||
                        conflict.Conflict.Type.Equals(FileConflictTypes.ModifiedDeleted))
                    {
                        newLines = AddContributorTextLines(
                            conflict.ResultEndPosition,
                            contributor, mSrcFile);
                    }
                    else
                    {
                        // For ModifiedModified the two sides can start and end at different base
                        // lines. Base lines between the two sides' first differences go in front
                        // of the blocks, and base lines between their last differences go after
                        // them.
                        if (conflict.Conflict.Type.Equals(FileConflictTypes.ModifiedModified))
                        {
                            ItemDiff firstCommon = conflict.Conflict.GetFirstSourceDifference();
                            ItemDiff firstDif = conflict.Conflict.GetFirstDestinationDifference();

                            ItemDiff lastCommon = conflict.Conflict.GetLastSourceDifference();
                            ItemDiff lastDif = conflict.Conflict.GetLastDestinationDifference();

                            // Here the first source difference is passed as the side being
                            // inserted and the first destination difference as the reference. Each
                            // call's count is added to newLines so the next insert lands right
                            // after it.
                            newLines += InsertCommons(conflict.ResultEndPosition, firstCommon, firstDif, false);
                            newLines += AddContributorTextLines(
                                conflict.ResultEndPosition + newLines,
                                conflict.Conflict.SrcDifferencesBlocks, mSrcFile);
                            newLines += InsertCommons(
                                conflict.ResultEndPosition + newLines, lastCommon, lastDif, true);
                        }
                        else
                        {
                            newLines = AddContributorTextLines(
                                conflict.ResultEndPosition,
                                conflict.Conflict.SrcDifferencesBlocks, mSrcFile);
                        }
                    }
                    break;
                case ContributorTypes.Base:
                    // Base text is always copied straight from its own real range, with no block
                    // reconstruction.
                    newLines = AddContributorTextLines(
                        conflict.ResultEndPosition,
                        contributor, mBaseFile);
                    break;
                case ContributorTypes.Destination:
                    if (contributor.NumRealLines == contributor.NumVirtualLines ||

                    conflict.Conflict.Type.Equals(FileConflictTypes.ModifiedDeleted))
                    {
                        newLines = AddContributorTextLines(
                            conflict.ResultEndPosition,
                            contributor, mDstFile);
                    }
                    else
                    {
                        if (conflict.Conflict.Type.Equals(FileConflictTypes.ModifiedModified))
                        {
                            ItemDiff firstCommon = conflict.Conflict.GetFirstSourceDifference();
                            ItemDiff firstDif = conflict.Conflict.GetFirstDestinationDifference();

                            ItemDiff lastCommon = conflict.Conflict.GetLastSourceDifference();
                            ItemDiff lastDif = conflict.Conflict.GetLastDestinationDifference();

                            // Mirror of the source case: the destination's differences are the
                            // side being inserted and the source's are the reference.
                            newLines += InsertCommons(conflict.ResultEndPosition, firstDif, firstCommon, false);
                            newLines += AddContributorTextLines(
                                conflict.ResultEndPosition + newLines,
                                conflict.Conflict.DstDifferencesBlocks, mDstFile);
                            newLines += InsertCommons(
                                conflict.ResultEndPosition + newLines, lastDif, lastCommon, true);
                        }
                        else
                        {
                            newLines = AddContributorTextLines(
                                conflict.ResultEndPosition,
                                conflict.Conflict.DstDifferencesBlocks, mDstFile);
                        }
                    }
                    break;

                case ContributorTypes.Combination:
                    // Combination interleaves source and destination lines according to the
                    // conflict's LinesOrigins.
                    newLines = AddCombinationTextLines(conflict);
                    break;
            }

            return newLines;
        }

        /// <summary>
        /// Walks LinesOrigins, taking the next difference from the first source or first
        /// destination block for each entry. All lines are built into one string and inserted at
        /// the conflict's result end in a single call.
        /// </summary>
        private int AddCombinationTextLines(ConflictManagerInfo conflict)
        {
            int countSrcItem = 0;
            int countDstItem = 0;
            int countLines = 0;

            ItemDiff currentDiff;
            DifferencesBlock srcDiffBlock = null;
            // A side with no blocks leaves its block null; an origin pointing at that side would
            // then fail when dereferenced.
            if (conflict.Conflict.SrcDifferencesBlocks != null &&
                conflict.Conflict.SrcDifferencesBlocks.Count > 0)
            {
                srcDiffBlock = conflict.Conflict.SrcDifferencesBlocks[0];
            }

            DifferencesBlock dstDiffBlock = null;
            if (conflict.Conflict.DstDifferencesBlocks != null &&
                conflict.Conflict.DstDifferencesBlocks.Count > 0)
            {
                dstDiffBlock = conflict.Conflict.DstDifferencesBlocks[0];
            }

            StringBuilder linesToAdd = new StringBuilder();
            List<int> removedLines = new List<int>();

            foreach (LineOriginTypes lineOrigin in conflict.Conflict.LinesOrigins)
            {
                // Separate counters advance through each block, so the n-th Src origin reads the
                // n-th source difference regardless of how many Dst entries came before it.
                if (lineOrigin.Equals(LineOriginTypes.Src))
                {
                    currentDiff = srcDiffBlock.Differences[countSrcItem++];
                }
                else
                {
                    currentDiff = dstDiffBlock.Differences[countDstItem++];
                }

                switch (currentDiff.DiffType)
                {
                    case DifferenceType.NotModified:
                    case DifferenceType.Added:

                        if (lineOrigin.Equals(LineOriginTypes.Src))
                        {
                            linesToAdd.Append(
                                mSrcFile.GetString(currentDiff.ComparePosition - 1));
                        }
                        else
                        {
                            linesToAdd.Append(
                                mDstFile.GetString(currentDiff.ComparePosition - 1));
                        }

                        break;

                    // A Modified difference contributes the base version of the line. Its result
                    // index is recorded as a removed-result line.
                    case DifferenceType.Modified:
                        linesToAdd.Append(
                            mBaseFile.GetString(currentDiff.BasePosition - 1));

                        // ResultEndPosition is the 1-based last line, which is also the 0-based
                        // text box index just after it. Adding countLines gives this line's index
                        // once inserted.
                        removedLines.Add(conflict.ResultEndPosition + countLines);
                        break;
                }
                countLines++;
            }

            // InsertTextToResult shifts the existing markers first. The new markers are added only
            // afterwards, so they are not shifted by their own insertion.
            InsertTextToResult(conflict.ResultEndPosition, countLines, linesToAdd.ToString());

            mRemovedResultLines.AddRange(removedLines);

            return countLines;
        }

        /// <summary>
        /// Copies the contributor's 1-based real lines RealInitialPosition..RealEndPosition from
        /// its file; the returned count is the contributor's NumRealLines.
        /// </summary>
        private int AddContributorTextLines(
            int initialRealLine,
            ContributorManagerInfo contributor,
            TextFile contributorFile)
        {
            StringBuilder linesToAdd = new StringBuilder();
            for (int i = contributor.RealInitialPosition;
                 i <= contributor.RealEndPosition;
                 ++i)
            {
                linesToAdd.Append(contributorFile.GetString(i - 1));
            }

            InsertTextToResult(initialRealLine, contributor.NumRealLines,
                linesToAdd.ToString());

            return contributor.NumRealLines;
        }

        /// <summary>
        /// Concatenates several difference blocks, filling each gap between consecutive blocks with
        /// the unchanged base lines. Every insert goes right after the lines already placed.
        /// </summary>
        private int AddContributorTextLines(
            int initialRealLine,
            List<DifferencesBlock> blocks,
            TextFile originFile)
        {
            int newLines = 0;

            DifferencesBlock previousBlock = null;
            foreach (DifferencesBlock block in blocks)
            {
                if (previousBlock != null)
                {
                    int numLinesBetweenBlocks = LinesBetweenBlocks(
                        previousBlock, block);

                    // The gap starts on the base line after the previous block's last difference,
                    // matching the start used by LinesBetweenBlocks.
                    int baseInitialPosition = previousBlock.Differences[
                        previousBlock.Differences.Count - 1].BasePosition + 1;

                    InsertLinesToResult(initialRealLine + newLines, mBaseFile,
                        baseInitialPosition, numLinesBetweenBlocks);

                    newLines += numLinesBetweenBlocks;
                }

                newLines += AddContributorTextLines(initialRealLine + newLines,
                    block, originFile);

                previousBlock = block;
            }

            return newLines;
        }

        /// <summary>
        /// Rebuilds one block line by line: unchanged and added lines come from the origin file,
        /// and modified lines come from the base file and are marked as removed. Everything is
        /// inserted in one call.
        /// </summary>
        private int AddContributorTextLines(
            int initialRealLine,
            DifferencesBlock block,
            TextFile originFile)
        {
            int newLines = 0;
            StringBuilder linesToAdd = new StringBuilder();

            List<int> removedLines = new List<int>();

            foreach (ItemDiff diff in block.Differences)
            {
                switch (diff.DiffType)
                {
                    case DifferenceType.NotModified:

                        linesToAdd.Append(
                            originFile.GetString(diff.ComparePosition - 1));

                        break;
                    case DifferenceType.Added:

                        linesToAdd.Append(
                            originFile.GetString(diff.ComparePosition - 1));

                        break;
                    case DifferenceType.Modified:

                        linesToAdd.Append(
                            mBaseFile.GetString(diff.BasePosition - 1));

                        // initialRealLine is the text box index where the block starts, so the
                        // offset gives the index this modified line will occupy.
                        removedLines.Add(initialRealLine + newLines);

                        break;
                }

                newLines++;
            }

            // Markers are appended only after this insert has shifted the existing ones, so the
            // new indices are not moved by their own insertion.
            InsertTextToResult(initialRealLine, newLines, linesToAdd.ToString());

            mRemovedResultLines.AddRange(removedLines);

            return newLines;
        }

        /// <summary>
        /// Returns the largest real line count among non-combination contributors, optionally
        /// seeded with the conflict's own real count. Selection state is ignored, so deselected
        /// contributors still count.
        /// </summary>
        private int SearchMaxLines(ConflictManagerInfo conflict, bool withConflict)
        {
            int maxLines = 0;

            if (withConflict)
            {
                maxLines = conflict.NumRealLines;
            }

            foreach (ContributorManagerInfo contributor in conflict.Contributors)
            {
                if (!contributor.Type.Equals(ContributorTypes.Combination))
                {
                    maxLines = Math.Max(maxLines, contributor.NumRealLines);
                }
            }

            return maxLines;
        }

        /// <summary>
        /// Appends numLines padding rows right after the conflict's virtual end in Src, Base and
        /// Dst only. The caller has already grown Result, so all four lists end up the same length.
        /// </summary>
        private void AddVirtualLinesInConflictMappings(ConflictManagerInfo conflict, int numLines)
        {
            for (int i = 0; i < numLines; ++i)
            {
                mMapping.Src.Insert(conflict.VirtualEndPosition + 1 + i, 0);
            }

            for (int i = 0; i < numLines; ++i)
            {
                mMapping.Base.Insert(conflict.VirtualEndPosition + 1 + i, 0);
            }

            for (int i = 0; i < numLines; ++i)
            {
                mMapping.Dst.Insert(conflict.VirtualEndPosition + 1 + i, 0);
            }
        }

        private void AddLinesToMappings(int initialVirtualLine, int numLines, int initialRealLine)
        {
            List<int> virtualLines = new List<int>(numLines);
            for (int i = 0; i < numLines; i++)
            {
                virtualLines.Add(0);
            }

            List<int> realLines = new List<int>(numLines);
            for (int i = 0; i < numLines; ++i)
            {
                realLines.Add(initialRealLine++);
            }

            if (initialVirtualLine == mMapping.Result.Count)
            {
                mMapping.Result.AddRange(realLines);
            }
            else
            {
                mMapping.Result.InsertRange(initialVirtualLine, realLines);
            }

            // The shift starts after the freshly inserted rows so that their numbers are not
            // bumped too.
            UpdateEditMapping(mMapping.Result, initialVirtualLine + numLines, numLines);

            AddLinesToMapping(mMapping.Src, initialVirtualLine, virtualLines);
            AddLinesToMapping(mMapping.Dst, initialVirtualLine, virtualLines);
            AddLinesToMapping(mMapping.Base, initialVirtualLine, virtualLines);
        }

        /// <summary>
        /// The same zero-filled list is inserted into each mapping; InsertRange copies its
        /// elements, so the lists do not share storage.
        /// </summary>
        private void AddLinesToMapping(
            List<int> mapping,
            int initialVirtualLine,
            List<int> virtualLines)
        {
            if (initialVirtualLine == mapping.Count)
            {
                mapping.AddRange(virtualLines);
                return;
            }

            mapping.InsertRange(initialVirtualLine, virtualLines);
        }

        private int RemoveLinesFromMappings(int initialVirtualLine, int numRealLines)
        {
            ArrayList virtualRemovedLines;
            return RemoveLinesFromMappings(initialVirtualLine, numRealLines, out virtualRemovedLines);
        }

        /// <summary>
        /// Walks forward from initialVirtualLine, zeroing Result entries until numRealLines real
        /// lines are cleared. A row whose Src, Base and Dst are also 0 is dropped from all four
        /// lists, and its pre-removal index is recorded. Otherwise the row stays as padding.
        /// Returns the number of rows dropped.
        /// </summary>
        private int RemoveLinesFromMappings(int initialVirtualLine, int numRealLines, out ArrayList virtualRemovedLines)
        {
            int realLinesRemoved = 0;
            int virtualLinesRemoved = 0;
            int index = initialVirtualLine;

            virtualRemovedLines = new ArrayList();

            // A do-while, so the row at initialVirtualLine is always examined even when
            // numRealLines is 0.
            do
            {
                bool remove = true;

                if (mMapping.Result[index] != 0)
                {
                    realLinesRemoved++;
                    mMapping.Result[index] = 0;
                }
                if (mMapping.Src[index] != 0)
                {
                    remove = false;
                }
                if (remove && mMapping.Base[index] != 0)
                {
                    remove = false;
                }
                if (remove && mMapping.Dst[index] != 0)
                {
                    remove = false;
                }

                // The index is not advanced after a drop, because the following row has moved into
                // this slot.
                if (remove)
                {
                    mMapping.Result.RemoveAt(index);
                    mMapping.Src.RemoveAt(index);
                    mMapping.Dst.RemoveAt(index);
                    mMapping.Base.RemoveAt(index);

                    // Adding the count of earlier drops turns the current index back into the
                    // pre-removal index. Example: dropping rows at 4 then 4 again records 4 and 5.
                    virtualRemovedLines.Add(index + virtualLinesRemoved);
                    virtualLinesRemoved++;
                }
                else
                {
                    index++;
                }
            } while (realLinesRemoved < numRealLines && index < mMapping.Result.Count);

            // Later real numbers drop by numRealLines. The zeroed entries are skipped because
            // UpdateEditMapping ignores 0. Example: Result [1,2,3,4] with row 2 dropped becomes
            // [1,2,4] and then [1,2,3].
            UpdateEditMapping(mMapping.Result,
                initialVirtualLine + numRealLines - virtualLinesRemoved, -numRealLines);

            return virtualLinesRemoved;
        }

        /// <summary>
        /// Removes up to numLines padding rows between initialLine and endLine from each list. Each
        /// list is scanned on its own, and the requested count is returned whatever was found.
        /// </summary>
        private int CompressMappings(int endLine, int initialLine, int numLines)
        {
            CompressMappings(mMapping.Base, endLine, initialLine, numLines);
            CompressMappings(mMapping.Result, endLine, initialLine, numLines);
            CompressMappings(mMapping.Src, endLine, initialLine, numLines);
            CompressMappings(mMapping.Dst, endLine, initialLine, numLines);

            return numLines;
        }

        /// <summary>
        /// Scans backwards so that RemoveAt does not shift the indices still to be visited, and
        /// stops as soon as numLines zeros are gone.
        /// </summary>
        private void CompressMappings(List<int> mapping, int endLine, int initialLine, int numLines)
        {
            int numRemovedLines = 0;

            for (int i = endLine; i >= initialLine; i--)
            {
                if (mapping[i] == 0)
                {
                    mapping.RemoveAt(i);
                    numRemovedLines++;
                }

                if (numRemovedLines == numLines)
                    return;
            }
        }

        /// <summary>
        /// Inserts consecutive real numbers firstLine, firstLine+1, ... at consecutive indices
        /// starting at index.
        /// </summary>
        private void InsertLinesToMapping(List<int> mapping,
            int index, int firstLine, int numLines)
        {
            for (int i = 0; i < numLines; ++i)
            {
                mapping.Insert(index++, firstLine++);
            }
        }

        /// <summary>
        /// Adds correctFactor to every non-zero entry from initialVirtualLine onward. Padding rows
        /// stay 0, and a zero factor returns at once.
        /// </summary>
        private void UpdateEditMapping(List<int> mapping, int initialVirtualLine, int correctFactor)
        {
            if (correctFactor == 0)
                return;

            for (int i = initialVirtualLine; i < mapping.Count; ++i)
            {
                int realPosition = mapping[i];
                if (realPosition != 0)
                {
                    mapping[i] = realPosition + correctFactor;
                }
            }
        }

        private void UpdateConflicts(
            int initialVirtualLine,
            int initialRealLine,
            int numVirtualLines,
            int numRealLines)
        {
            foreach (ConflictManagerInfo conflict in mConflicts)
            {
                UpdateConflict(conflict,
                    initialVirtualLine, initialRealLine, numVirtualLines, numRealLines);
            }
        }

        /// <summary>
        /// A conflict starting at or after the line moves entirely. One that starts before but ends
        /// at or after it only has its end moved. Virtual and real ranges are judged separately,
        /// and contributors follow only when the virtual range moved.
        /// </summary>
        protected void UpdateConflict(ConflictManagerInfo conflict,
            int initialVirtualLine, int initialRealLine, int numVirtualLines, int numRealLines)
        {
            bool updateContributors = false;

            if (numVirtualLines != 0 &&
                conflict.VirtualInitialPosition >= initialVirtualLine)
            {
                conflict.VirtualInitialPosition += numVirtualLines;
                conflict.VirtualEndPosition += numVirtualLines;
                updateContributors = true;
            }
            else if (numVirtualLines != 0 &&
                conflict.VirtualEndPosition >= initialVirtualLine)
            {
                conflict.VirtualEndPosition += numVirtualLines;
                updateContributors = true;
            }

            if (numRealLines != 0 &&
                conflict.ResultInitialPosition >= initialRealLine)
            {
                conflict.ResultInitialPosition += numRealLines;
                conflict.ResultEndPosition += numRealLines;
            }
            else if (numRealLines != 0 &&
                conflict.ResultEndPosition >= initialRealLine)
            {
                conflict.ResultEndPosition += numRealLines;
            }

            if (updateContributors)
            {
                UpdateContributors(conflict, initialVirtualLine, numVirtualLines);
            }
        }

        /// <summary>
        /// Selected contributors get the same start-or-span rule as conflicts; unselected ones keep
        /// stale positions until reselected.
        /// </summary>
        private void UpdateContributors(ConflictManagerInfo conflict,
            int initialVirtualLine, int numVirtualLines)
        {
            foreach (ContributorManagerInfo contributor in conflict.Contributors)
            {
                if (!contributor.Selected)
                    continue;

                if (contributor.VirtualInitialPosition >= initialVirtualLine)
                {
                    contributor.VirtualInitialPosition += numVirtualLines;
                    contributor.VirtualEndPosition += numVirtualLines;
                }
                else if (contributor.VirtualEndPosition >= initialVirtualLine)
                {
                    contributor.VirtualEndPosition += numVirtualLines;
                }
            }
        }

        /// <summary>
        /// Each key is an index where padding rows were dropped, and its value is the count.
        /// Selected contributors starting after that index move up by it. Example: {4: 2} moves a
        /// contributor at rows 7..9 to 5..7.
        /// </summary>
        private void UpdateContributors(ConflictManagerInfo conflict,
            Hashtable removedLinesByPosition)
        {
            foreach (ContributorManagerInfo contributor in conflict.Contributors)
            {
                if (!contributor.Selected)
                    continue;

                foreach (int position in removedLinesByPosition.Keys)
                {
                    if (contributor.VirtualInitialPosition > position)
                    {
                        int linesRemoved = (int)removedLinesByPosition[position];
                        contributor.VirtualInitialPosition -= linesRemoved;
                        contributor.VirtualEndPosition -= linesRemoved;
                    }
                }
            }
        }

        /// <summary>
        /// Only visible regions move. Start and end are tested separately, so a region spanning
        /// initialLine only grows or shrinks at its end. Conflict regions are shifted afterwards
        /// regardless of visibility.
        /// </summary>
        private void UpdateDiffRegions(int initialLine, int numLines)
        {
            foreach (TextRegion region in mResultRegions)
            {
                if (!region.Visible)
                    continue;

                if (region.InitialLine >= initialLine)
                {
                    region.InitialLine += numLines;
                }
                if (region.EndLine >= initialLine)
                {
                    region.EndLine += numLines;
                }
            }

            UpdateConflictsRegions(initialLine, numLines);
        }

        private void UpdateConflictsRegions(int initialLine, int numLines)
        {
            foreach (ConflictManagerInfo c in mConflicts)
            {
                if (c.ConflictRegion.InitialLine >= initialLine)
                {
                    c.ConflictRegion.InitialLine += numLines;
                }
                if (c.ConflictRegion.EndLine >= initialLine)
                {
                    c.ConflictRegion.EndLine += numLines;
                }
            }
        }

        private void UpdateConflictRegions(ConflictManagerInfo conflict)
        {
            int conflictInitial;
            int conflictEnd;

            int lastDiffEnd = 0;

            foreach (ContributorManagerInfo contributor
                in conflict.Contributors)
            {
                if (contributor.Selected)
                {
                    contributor.DifferenceRegion.Visible = true;

                    int diffInitial = ObtainFirstRealLineAfter(
                        mMapping.Result, contributor.VirtualInitialPosition) - 1;
                    int diffEnd = ObtainFirstRealLineBefore(
                        mMapping.Result, contributor.VirtualEndPosition);
                    lastDiffEnd = Math.Max(diffEnd, lastDiffEnd);

                    contributor.DifferenceRegion.InitialLine = diffInitial;
                    contributor.DifferenceRegion.EndLine = diffEnd;
                }
                else
                {
                    contributor.DifferenceRegion.Visible = false;
                }
            }

            conflictInitial = ObtainFirstRealLineAfter(
                mMapping.Result, conflict.VirtualInitialPosition) - 1;
            conflictEnd = lastDiffEnd;

            conflict.ConflictRegion.InitialLine = conflictInitial;
            conflict.ConflictRegion.EndLine = conflictEnd;
        }

        /// <summary>
        /// Places numRealLines new Result rows for a contributor and returns the net change in the
        /// conflict's virtual row count. It also reports the contributor's virtual span through the
        /// two out parameters.
        /// </summary>
        private int UpdateConflictMapping(ConflictManagerInfo conflict, int numRealLines,
            out int contributorVirtualInitial, out int contributorVirtualEnd)
        {
            int numVirtualLinesAdded = 0;

            int conflictVirtualLines = conflict.NumVirtualLines;
            int conflictRealLines = conflict.NumRealLines;
            // With no padding rows, fresh rows are simply appended after the conflict in all four
            // lists.
            if (conflictRealLines == conflictVirtualLines)
            {
                AddLinesToMappings(conflict.VirtualEndPosition + 1,
                    numRealLines, conflict.ResultEndPosition + 1);
                numVirtualLinesAdded = numRealLines;

                contributorVirtualInitial = conflict.VirtualEndPosition + 1;
                contributorVirtualEnd = conflict.VirtualEndPosition + numRealLines;
            }
            else
            {
                /* We have to realign the existing selected contributors */
                int globalMaxLines = SearchMaxLines(conflict, true);

                // Otherwise the new contributor goes directly after the conflict's existing real
                // rows, reusing the padding that follows them.
                contributorVirtualInitial = conflict.VirtualInitialPosition + conflictRealLines;

                if (conflictRealLines < conflictVirtualLines)
                {
                    int numVirtualToDelete = conflictVirtualLines - conflictRealLines;

                    // Only Result loses its padding here; Src, Base and Dst keep their rows and
                    // are resized further down.
                    Hashtable removedVirtualLines = RemoveVirtualLinesFromMapping(
                        mMapping.Result, conflict.VirtualInitialPosition,
                        conflict.VirtualEndPosition, numVirtualToDelete);

                    if (removedVirtualLines.Count > 0)
                        UpdateContributors(conflict, removedVirtualLines);
                }

                contributorVirtualEnd = contributorVirtualInitial + numRealLines - 1;

                int conflictVirtualEndPosition = conflict.VirtualInitialPosition +
                    conflictRealLines - 1;

                // New Result values continue from the last real line already in the conflict, or
                // from 1 if it has none.
                int lastRealLine = ObtainFirstRealLineBefore(
                    mMapping.Result, conflictVirtualEndPosition) + 1;

                InsertLinesToMapping(mMapping.Result,
                    conflict.VirtualInitialPosition + conflictRealLines,
                    lastRealLine, numRealLines);

                UpdateEditMapping(mMapping.Result,
                    conflict.VirtualInitialPosition + conflictRealLines + numRealLines,
                    numRealLines);

                int lastLine = conflictRealLines + numRealLines;
                // Example: 5 virtual rows, 2 real, adding 2 and the widest contributor holds 5.
                // Padding 3 is removed, 4 real rows remain, and the net is 2 - 3 = -1. The second
                // branch below pads Result back to 5 and brings the net to 0.
                numVirtualLinesAdded = numRealLines - (conflictVirtualLines - conflictRealLines);
                // Example: 3 virtual rows, 2 real, adding 3. lastLine is 5 and the net is 3 - 1 =
                // 2, so Src, Base and Dst each gain 2 rows to match Result.
                if (conflictVirtualLines < lastLine)
                {
                    int numVirtualLines = lastLine - conflictVirtualLines;
                    AddVirtualLinesInConflictMappings(conflict, numVirtualLines);
                }
                else if (globalMaxLines > lastLine)
                {
                    // Result is padded back up to the widest contributor so the conflict keeps its
                    // height.
                    int numVirtualLines = globalMaxLines - lastLine;
                    for (int i = 0; i < numVirtualLines; i++)
                    {
                        mMapping.Result.Insert(
                            conflict.VirtualInitialPosition + lastLine++, 0);
                    }

                    numVirtualLinesAdded += numVirtualLines;
                }
                else if (numVirtualLinesAdded < 0)
                {
                    // Padding restores Result to its previous row count, so the conflict reports
                    // no virtual change.
                    for (int i = 0; i < Math.Abs(numVirtualLinesAdded); i++)
                    {
                        mMapping.Result.Insert(
                            conflict.VirtualInitialPosition + lastLine++, 0);
                    }

                    numVirtualLinesAdded = 0;
                }
            }

            return numVirtualLinesAdded;
        }

        /// <summary>
        /// Scans backwards, including index itself, for the nearest real line number. Returns 0 for
        /// a negative index or when only padding precedes it.
        /// </summary>
        protected int ObtainFirstRealLineBefore(List<int> mapping, int index)
        {
            if (index < 0)
                return 0;

            while (index >= 0)
            {
                int realPosition = mapping[index];
                if (realPosition != 0)
                {
                    return realPosition;
                }

                index--;
            }

            return 0;
        }

        /// <summary>
        /// Scans forward from index inclusive for the nearest real line number. Returns 0 for a
        /// negative index or when only padding follows.
        /// </summary>
        protected int ObtainFirstRealLineAfter(List<int> mapping, int index)
        {
            if (index < 0)
                return 0;

            for (; index < mapping.Count; ++index)
            {
                int realPosition = mapping[index];
                if (realPosition != 0)
                {
                    return realPosition;
                }
            }

            return 0;
        }

        /// <summary>
        /// Drops up to numLines padding entries from one mapping between the two positions. It
        /// returns a table of index to count. Repeated drops at one index accumulate, because the
        /// index is not advanced after RemoveAt.
        /// </summary>
        private Hashtable RemoveVirtualLinesFromMapping(
           List<int> mapping, int initialPosition, int endPosition, int numLines)
        {
            int index = initialPosition;
            Hashtable removedLines = new Hashtable();

            int numLinesDeleted = 0;
            while (index < mapping.Count && numLinesDeleted < numLines &&
                   index <= endPosition)
            {
                int realPosition = mapping[index];
                if (realPosition == 0)
                {
                    mapping.RemoveAt(index);

                    numLinesDeleted++;

                    if (removedLines.ContainsKey(index))
                    {
                        removedLines[index] = (int)removedLines[index] + 1;
                    }
                    else
                    {
                        removedLines.Add(index, 1);
                    }
                }
                else
                {
                    index++;
                }
            }

            return removedLines;
        }

        /// <summary>
        /// Copies numLines source lines starting at the 1-based initialLine and inserts them at
        /// text box index position in one call.
        /// </summary>
        private void InsertLinesToResult(
            int position, TextFile source, int initialLine, int numLines)
        {
            StringBuilder linesToAdd = new StringBuilder();
            for (int i = 0; i < numLines; ++i)
            {
                linesToAdd.Append(source.GetString(initialLine++ - 1));
            }

            InsertTextToResult(position, numLines, linesToAdd.ToString());
        }

        private int LinesBetweenBlocks(DifferencesBlock previousBlock, DifferencesBlock block)
        {
            int initialBase = previousBlock.Differences[
                previousBlock.Differences.Count - 1].BasePosition;
            initialBase++;

            ItemDiff difference = block.Differences[0];
            int endBase = difference.BasePosition;
            if (difference.DiffType.Equals(DifferenceType.Added))
            {
                endBase++;
            }

            return endBase - initialBase;
        }

        /// <summary>
        /// Inserts the base lines counted by CalculateCommons. At the end they follow this side's
        /// last difference. At the start they begin at the reference difference's base position.
        /// </summary>
        private int InsertCommons(
            int initialPosition,
            ItemDiff difference,
            ItemDiff referenceDifference,
            bool inTheEnd)
        {
            int commons = CalculateCommons(difference, referenceDifference, inTheEnd);

            if (commons > 0)
            {
                if (inTheEnd)
                {
                    InsertLinesToResult(initialPosition++, mBaseFile,
                        difference.BasePosition + 1, commons);
                }
                else
                {
                    InsertLinesToResult(initialPosition++, mBaseFile,
                        referenceDifference.BasePosition, commons);
                }
            }

            return commons;
        }

        /// <summary>
        /// Example at the start: this side's first difference is Modified at base 12, and the
        /// reference's is Added at base 9, counted as 10, so 12 - 10 = 2 lines go before. At the
        /// end: this side ends at base 20 and the reference at 23, so 3 lines (21..23) go after.
        /// </summary>
        private int CalculateCommons(
            ItemDiff difference, ItemDiff referenceDifference, bool inTheEnd)
        {
            int referencePosition = referenceDifference.BasePosition;
            if (!inTheEnd && referenceDifference.DiffType.Equals(DifferenceType.Added))
            {
                referencePosition++;
            }

            int position = difference.BasePosition;
            if (!inTheEnd && difference.DiffType.Equals(DifferenceType.Added))
            {
                position++;
            }

            int commons = 0;

            if (inTheEnd)
            {
                if (position < referencePosition)
                {
                    commons = referencePosition - position;
                }
            }
            else
            {
                if (referencePosition < position)
                {
                    commons = position - referencePosition;
                }
            }

            return commons;
        }

        /// <summary>
        /// The early false return relies on mConflicts being ordered by VirtualInitialPosition; the
        /// first conflict starting past the line ends the search.
        /// </summary>
        private bool IsInConflict(int virtualLine, out ConflictManagerInfo lineConflict)
        {
            lineConflict = null;
            foreach (ConflictManagerInfo conflict in mConflicts)
            {
                if (conflict.VirtualInitialPosition > virtualLine)
                    return false;

                if (conflict.VirtualEndPosition >= virtualLine)
                {
                    lineConflict = conflict;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Grows a conflict by numRealLines rows inserted at initialVirtualLine. Later conflicts
        /// and regions move down, and selected contributors after the line shift or, if they span
        /// it, grow.
        /// </summary>
        private void AddLinesInConflict(
            ConflictManagerInfo conflict, int initialVirtualLine, int numRealLines)
        {
            UpdateDiffRegions(conflict.ResultEndPosition, numRealLines);

            // Max picks the end unless the conflict is empty with its start past its end. The
            // shift then begins after that start, so this conflict itself is not moved.
            int conflictInitialVirtualLine = Math.Max(conflict.VirtualInitialPosition,
                conflict.VirtualEndPosition);
            int conflictInitialRealLine = Math.Max(conflict.ResultInitialPosition,
                conflict.ResultEndPosition);

            UpdateConflicts(
                conflictInitialVirtualLine + 1,
                conflictInitialRealLine + 1,
                numRealLines, numRealLines);

            conflict.VirtualEndPosition += numRealLines;
            conflict.ResultEndPosition += numRealLines;

            foreach (ContributorManagerInfo contributor in conflict.Contributors)
            {
                if (!contributor.Selected)
                    continue;

                // Strictly greater: a contributor starting exactly at the insertion line is
                // treated as spanning it and only grows.
                if (contributor.VirtualInitialPosition > initialVirtualLine)
                {
                    contributor.VirtualInitialPosition += numRealLines;
                    contributor.VirtualEndPosition += numRealLines;
                }
                else if (contributor.VirtualEndPosition >= initialVirtualLine)
                {
                    contributor.VirtualEndPosition += numRealLines;
                }
            }

            UpdateConflictRegions(conflict);
        }

        /// <summary>
        /// Visits conflicts in order until one starts past the removed real range. Empty conflicts
        /// only have their virtual positions corrected. Overlapping ones are trimmed, and the last
        /// one's end positions from before trimming are reported, with -1 when none overlap.
        /// </summary>
        private void UpdateInvolvedConflicts(int initialRealLine, int endRealLine,
            out int lastConflictVirtualLine, out int lastConflictRealLine,
            List<int> oldMapping, ArrayList removedVirtualLines)
        {
            lastConflictRealLine = -1;
            lastConflictVirtualLine = -1;

            foreach (ConflictManagerInfo conflictManager in mConflicts)
            {
                if (conflictManager.ResultInitialPosition > endRealLine)
                    break;

                if (conflictManager.NumRealLines == 0)
                {
                    UpdateEmptyConflict(conflictManager, initialRealLine, removedVirtualLines);
                    continue;
                }
                if (conflictManager.ResultInitialPosition > endRealLine ||
                    conflictManager.ResultEndPosition < initialRealLine)
                    continue;

                // Captured before UpdateConflictWithRemovedLines changes them, so the caller gets
                // the pre-removal ends.
                lastConflictRealLine = conflictManager.ResultEndPosition;
                lastConflictVirtualLine = conflictManager.VirtualEndPosition;

                UpdateConflictWithRemovedLines(conflictManager, initialRealLine, endRealLine,
                    oldMapping, removedVirtualLines);
            }
        }

        /// <summary>
        /// An empty conflict has no real lines to lose, so only the count of dropped rows before
        /// its start and end is subtracted.
        /// </summary>
        private void UpdateEmptyConflict(ConflictManagerInfo conflict, int initialRealLine,
            ArrayList removedVirtualLines)
        {
            int removedLinesBeforeInitialLine;
            int removedLinesBeforeEndLine;
            UpdateVirtualLines(conflict.VirtualInitialPosition, conflict.VirtualEndPosition,
                out removedLinesBeforeInitialLine, out removedLinesBeforeEndLine,
                removedVirtualLines);

            conflict.VirtualInitialPosition -= removedLinesBeforeInitialLine;
            conflict.VirtualEndPosition -= removedLinesBeforeEndLine;

            UpdateConflictRegions(conflict);
        }

        /// <summary>
        /// Trims a conflict overlapping the removed real range. Example: 10..20 with 12..15 removed
        /// becomes 10..16. With 18..25 removed it becomes 10..17, and with 5..12 removed it becomes
        /// 5..12.
        /// </summary>
        private void UpdateConflictWithRemovedLines(ConflictManagerInfo conflict,
            int initialRealLine, int endRealLine,
            List<int> oldMapping, ArrayList removedVirtualLines)
        {
            foreach (ContributorManagerInfo contributor in conflict.Contributors)
            {
                if (!contributor.Selected)
                    continue;

                UpdateContributorRemoved(contributor,
                    initialRealLine, endRealLine, oldMapping,
                    removedVirtualLines);
            }

            // When the conflict extends past the range, the whole range counts. Otherwise only the
            // part from initialRealLine to the conflict's end counts.
            int numRealRemovedLines = 0;
            if (conflict.ResultEndPosition > endRealLine)
            {
                numRealRemovedLines = endRealLine - initialRealLine + 1;
            }
            else
            {
                numRealRemovedLines = conflict.ResultEndPosition - initialRealLine + 1;
            }

            // A conflict starting inside the range now starts where the removal began.
            if (conflict.ResultInitialPosition >= initialRealLine)
                conflict.ResultInitialPosition = initialRealLine;

            conflict.ResultEndPosition -= numRealRemovedLines;

            int removedLinesBeforeInitialLine;
            int removedLinesBeforeEndLine;
            UpdateVirtualLines(conflict.VirtualInitialPosition, conflict.VirtualEndPosition,
                out removedLinesBeforeInitialLine, out removedLinesBeforeEndLine,
                removedVirtualLines);

            conflict.VirtualInitialPosition -= removedLinesBeforeInitialLine;
            conflict.VirtualEndPosition -= removedLinesBeforeEndLine;

            UpdateConflictRegions(conflict);
        }

        /// <summary>
        /// Shifts a selected contributor by the rows dropped before its start and end. It is
        /// deselected when its whole span lay inside the removed range. The span is read from the
        /// pre-removal mapping, because the current one has already been zeroed.
        /// </summary>
        private void UpdateContributorRemoved(
            ContributorManagerInfo contributor, int initialRealLine,
            int endRealLine, List<int> oldMapping, ArrayList removedVirtualLines)
        {
            int initialDiff = ObtainFirstRealLineAfter(
                oldMapping, contributor.VirtualInitialPosition);
            int endDiff = ObtainFirstRealLineBefore(
                oldMapping, contributor.VirtualEndPosition);

            int removedLinesBeforeInitialLine;
            int removedLinesBeforeEndLine;
            UpdateVirtualLines(contributor.VirtualInitialPosition, contributor.VirtualEndPosition,
                out removedLinesBeforeInitialLine, out removedLinesBeforeEndLine,
                removedVirtualLines);

            contributor.VirtualInitialPosition -= removedLinesBeforeInitialLine;
            contributor.VirtualEndPosition -= removedLinesBeforeEndLine;

            if (initialDiff >= initialRealLine && endDiff <= endRealLine)
            {
                contributor.Selected = false;
            }
        }

        /// <summary>
        /// Counts recorded row indices strictly before the start and at or before the end. A null
        /// or empty list leaves both counts at 0.
        /// </summary>
        private void UpdateVirtualLines(
            int initialVirtualLine, int endVirtualLine,
            out int removedLinesBeforeInitial, out int removedLinesBeforeEnd,
            ArrayList removedVirtualLines)
        {
            removedLinesBeforeInitial = 0;
            removedLinesBeforeEnd = 0;

            if (removedVirtualLines == null || removedVirtualLines.Count == 0)
                return;

            foreach (int removedVirtualLine in removedVirtualLines)
            {
                if (removedVirtualLine < initialVirtualLine)
                    removedLinesBeforeInitial++;

                if (removedVirtualLine <= endVirtualLine)
                    removedLinesBeforeEnd++;
            }
        }

        /// <summary>
        /// Every text insertion goes through here so removed-line markers at or after the insertion
        /// index move down with the text.
        /// </summary>
        private void InsertTextToResult(int line, int numLines, string text)
        {
            mResultTextBoxModifier.InsertTextToResult(line, text);
            UpdateRemovedResultLines(line, numLines);
        }

        /// <summary>
        /// Deletes the lines, forgets markers that pointed into them, and pulls the later markers
        /// up.
        /// </summary>
        private void RemoveResultTextBoxLines(int initialLine, int numLines)
        {
            mResultTextBoxModifier.RemoveResultTextBoxLines(initialLine, numLines);
            RemoveRemovedResultLines(initialLine, numLines);
            UpdateRemovedResultLines(initialLine, -numLines);
        }

        /// <summary>
        /// List.Remove drops only the first matching entry, so one marker per index in the range is
        /// removed.
        /// </summary>
        private void RemoveRemovedResultLines(int initialLine, int numLines)
        {
            for (int i = initialLine; i < initialLine + numLines; ++i)
            {
                mRemovedResultLines.Remove(i);
            }
        }

        /// <summary>
        /// Adds numLines, which may be negative, to every marker at or after initialLine.
        /// </summary>
        private void UpdateRemovedResultLines(int initialLine, int numLines)
        {
            for (int i = 0; i < mRemovedResultLines.Count; ++i)
            {
                if (mRemovedResultLines[i] >= initialLine)
                {
                    mRemovedResultLines[i] += numLines;
                }
            }
        }

        /// <summary>
        /// Passes the current regions and the whole mapping to the listener.
        /// </summary>
        private void UpdateResultTextBox()
        {
            mResultDrawinInfoChangeListener.UpdateResultDrawingInfo(
                mResultRegions, mMapping);
        }
        #endregion

        #region variables
        private IResultDrawingInfoChangeListener mResultDrawinInfoChangeListener;
        private IResultTextBoxModifier mResultTextBoxModifier;

        private TextFile mSrcFile;
        private TextFile mBaseFile;
        private TextFile mDstFile;

        /// <summary>
        /// Shared by all methods. Src, Base, Dst and Result must stay the same length, each entry
        /// being 0 for padding or a 1-based real line number.
        /// </summary>
        private MergeVirtualLinesMapping mMapping;
        private List<ColorTextRegion> mResultRegions;

        /// <summary>
        /// 0-based result text box indices of lines inserted from the base side of Modified
        /// differences.
        /// </summary>
        private List<int> mRemovedResultLines;
        /// <summary>
        /// Expected in virtual and real position order; IsInConflict and UpdateInvolvedConflicts
        /// stop early on that assumption.
        /// </summary>
        private List<ConflictManagerInfo> mConflicts;
        #endregion
    }
}
