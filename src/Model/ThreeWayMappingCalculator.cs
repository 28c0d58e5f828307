/*
 * Builds three-way virtual line mappings: three parallel lists for source, base and destination,
 * with one entry per displayed row. Each entry holds that contributor's line number, or 0 where it
 * has no line on the row. One overload derives the mapping from a two-way diff and gives the
 * uninvolved contributor a list of virtual lines only. The others walk a conflict collection in
 * order, sharing one Line cursor. Each conflict is preceded by the run of unchanged lines up to
 * its position, then its difference rows are appended, and the rows after the last conflict are
 * filled in at the end.
 */
namespace Codice.CM.SemanticMerge.Gui.Model
{

    public static class ThreeWayMappingCalculator
    {
        /// <summary>
        /// Computes the two-way diff with base as the left side, passing one more line than each
        /// side's count. The uninvolved contributor gets as many virtual entries as the base
        /// mapping has, so all three lists line up. Source true puts the right side in Src; false
        /// puts it in Dst.
        /// </summary>
        public static Codice.CM.Client.Differences.Graphic.ThreeWayVirtualLinesMapping
            CalculateMapping(System.Collections.Generic.List<Codice.CM.Client.Differences.DifferencesBlock> differencesBlocks, 
                             int leftStartLine,
                             int numLeftLines, 
                             int numRightLines,
                             bool source)
        {
            Codice.CM.Client.Differences.Graphic.VirtualLinesMapping twoWayMapping = XDiffGui.Semantic.TwoWayMappingCalculator.CalculateMapping(
                differencesBlocks, leftStartLine, numLeftLines + 1, numRightLines + 1);

            System.Collections.Generic.List<int> emptyBaseMapping = new System.Collections.Generic.List<int>();
            Codice.CM.Client.Differences.Graphic.MappingUtils.AddVirtualLinesToMapping(emptyBaseMapping, twoWayMapping.Left.Count);

            return new Codice.CM.Client.Differences.Graphic.ThreeWayVirtualLinesMapping()
            {
                Src = source ? twoWayMapping.Right : emptyBaseMapping,
                Base = twoWayMapping.Left,
                Dst = !source ? twoWayMapping.Right : emptyBaseMapping
            };
        }

        public static Codice.CM.Client.Differences.Graphic.ThreeWayVirtualLinesMapping
             CalculateMapping(
            Codice.CM.Client.Differences.Merge.ConflictCollection conflicts, int numBaseLines)
        {
            return CalculateMapping(conflicts, 0, numBaseLines);
        }

        public static Codice.CM.Client.Differences.Graphic.ThreeWayVirtualLinesMapping
             CalculateMapping(
            Codice.CM.Client.Differences.Merge.ConflictCollection conflicts, int baseStartLine, int numBaseLines)
        {
            Codice.CM.Client.Differences.Graphic.ThreeWayVirtualLinesMapping mapping =
                new Codice.CM.Client.Differences.Graphic.ThreeWayVirtualLinesMapping();

            Line lastLine = ProcessConflicts(conflicts, mapping, baseStartLine);
            AddUnchangedLines(mapping, numBaseLines - lastLine.BaseLine, lastLine);

            return mapping;
        }

        static Line ProcessConflicts(
            Codice.CM.Client.Differences.Merge.ConflictCollection conflicts,
            Codice.CM.Client.Differences.Graphic.ThreeWayVirtualLinesMapping mapping,
            int baseStartLine)
        {
            // Holds the last line number used by each contributor; it starts at 0 and every helper
            // below mutates it.
            Line currentLine = new Line();

            foreach (Codice.CM.Client.Differences.FileConflict conflict in conflicts.Conflicts)
            {
                AddUnchangedLines(mapping, 
                    conflict.GetConflictPreviousPosition() - currentLine.BaseLine - baseStartLine, currentLine);
                ProcessConflict(conflict, mapping, currentLine);
            }

            return currentLine;
        }

        /// <summary>
        /// Uses only the first difference block of each side; a side with no blocks is passed on as
        /// null.
        /// </summary>
        static void ProcessConflict(
            Codice.CM.Client.Differences.FileConflict conflict,
            Codice.CM.Client.Differences.Graphic.ThreeWayVirtualLinesMapping mapping,
            Line currentLine)
        {
            Codice.CM.Client.Differences.DifferencesBlock srcBlock = null;
            Codice.CM.Client.Differences.DifferencesBlock dstBlock = null;

            if (conflict.SrcDifferencesBlocks != null &&
                conflict.SrcDifferencesBlocks.Count > 0)
                srcBlock = conflict.SrcDifferencesBlocks[0];

            if (conflict.DstDifferencesBlocks != null &&
                conflict.DstDifferencesBlocks.Count > 0)
                dstBlock = conflict.DstDifferencesBlocks[0];

            // Non-automatic conflicts append the source rows and then the destination rows, so
            // each side's change gets its own rows. Both blocks must be present, since a null
            // block throws when its differences are read.
            if (conflict.Type == Codice.CM.Client.Differences.FileConflictTypes.NonAutomatic)
            {
                ProcessNonAutomaticConflict(srcBlock, dstBlock, mapping, currentLine);
                return;
            }

            ProcessAutomaticConflict(srcBlock, dstBlock, mapping, currentLine);
        }

        static void ProcessNonAutomaticConflict(Codice.CM.Client.Differences.DifferencesBlock srcBlock,
            Codice.CM.Client.Differences.DifferencesBlock dstBlock,
            Codice.CM.Client.Differences.Graphic.ThreeWayVirtualLinesMapping mapping,
            Line currentLine)
        {
            ProcessChangesFromOne(srcBlock, Contributor.Source, mapping, currentLine);
            ProcessChangesFromOne(dstBlock, Contributor.Destination, mapping, currentLine);
        }

        static void ProcessAutomaticConflict(Codice.CM.Client.Differences.DifferencesBlock srcBlock,
            Codice.CM.Client.Differences.DifferencesBlock dstBlock,
            Codice.CM.Client.Differences.Graphic.ThreeWayVirtualLinesMapping mapping,
            Line currentLine)
        {
            // When both sides have a block, the source block alone describes the rows and moves
            // both cursors together; with neither block, nothing is added.
            if (srcBlock != null && dstBlock != null)
            {
                ProcessChangesFromBoth(srcBlock, mapping, currentLine);
            }
            else if (dstBlock != null)
            {
                ProcessChangesFromOne(dstBlock, Contributor.Destination, mapping, currentLine);
            }
            else if (srcBlock != null)
            {
                ProcessChangesFromOne(srcBlock, Contributor.Source, mapping, currentLine);
            }
        }

        /// <summary>
        /// Each ItemDiff adds exactly one row to all three lists. An added line advances source and
        /// destination with no base line, a changed line advances all three cursors, and a deleted
        /// line advances only the base.
        /// </summary>
        static void ProcessChangesFromBoth(
           Codice.CM.Client.Differences.DifferencesBlock block,
           Codice.CM.Client.Differences.Graphic.ThreeWayVirtualLinesMapping mapping,
           Line currentLine)
        {
            foreach (Codice.CM.Client.Differences.ItemDiff itemDiff in block.Differences)
            {
                switch (itemDiff.DiffType)
                {
                    case Codice.CM.Client.Differences.DifferenceType.Added:
                        mapping.Src.Add(++currentLine.SrcLine);
                        mapping.Dst.Add(++currentLine.DstLine);
                        mapping.Base.Add(0);
                        break;
                    case Codice.CM.Client.Differences.DifferenceType.Changed:
                        mapping.Src.Add(++currentLine.SrcLine);
                        mapping.Dst.Add(++currentLine.DstLine);
                        mapping.Base.Add(++currentLine.BaseLine);
                        break;
                    case Codice.CM.Client.Differences.DifferenceType.Deleted:
                        mapping.Src.Add(0);
                        mapping.Dst.Add(0);
                        mapping.Base.Add(++currentLine.BaseLine);

                        break;
                }
            }
        }

        static void ProcessChangesFromOne(
            Codice.CM.Client.Differences.DifferencesBlock block,
            Contributor contributor,
            Codice.CM.Client.Differences.Graphic.ThreeWayVirtualLinesMapping mapping,
            Line currentLine)
        {
            // Like ProcessChangesFromBoth, adds one row per ItemDiff to every list, but only the
            // given contributor made the change. An added line exists only on that side, while a
            // deleted line is gone from that side but still present on the other side and in the
            // base.
            foreach (Codice.CM.Client.Differences.ItemDiff itemDiff in block.Differences)
            {
                switch (itemDiff.DiffType)
                {
                    case Codice.CM.Client.Differences.DifferenceType.Added:
                        if(contributor == Contributor.Source)
                        {
                            mapping.Src.Add(++currentLine.SrcLine);
                            mapping.Dst.Add(0);
                        }
                        if (contributor == Contributor.Destination)
                        {
                            mapping.Dst.Add(++currentLine.DstLine);
                            mapping.Src.Add(0);
                        }
                        mapping.Base.Add(0);
                        break;
                    case Codice.CM.Client.Differences.DifferenceType.Changed:
                        mapping.Src.Add(++currentLine.SrcLine);
                        mapping.Dst.Add(++currentLine.DstLine);
                        mapping.Base.Add(++currentLine.BaseLine);
                        break;
                    case Codice.CM.Client.Differences.DifferenceType.Deleted:
                        // For a source deletion the destination still has the line, so its cursor
                        // advances along with the base.
                        if (contributor == Contributor.Source)
                        {
                            mapping.Src.Add(0);
                            mapping.Dst.Add(++currentLine.DstLine);
                        }
                        if (contributor == Contributor.Destination)
                        {
                            mapping.Src.Add(++currentLine.SrcLine);
                            mapping.Dst.Add(0);
                        }
                        mapping.Base.Add(++currentLine.BaseLine);
                        break;
                }
            }
        }

        static void AddUnchangedLines(
           Codice.CM.Client.Differences.Graphic.ThreeWayVirtualLinesMapping mapping,
           int linesToAdd, Line currentLine)
        {
            // Skips a zero gap. Otherwise it extends each list from its own cursor by the same
            // count, keeping the lists equal in length, and each cursor takes the value
            // AddLinesToMapping returns.
            if (linesToAdd == 0)
                return;

            currentLine.BaseLine = Codice.CM.Client.Differences.Graphic.MappingUtils.AddLinesToMapping(
                mapping.Base, currentLine.BaseLine, linesToAdd);

            currentLine.SrcLine = Codice.CM.Client.Differences.Graphic.MappingUtils.AddLinesToMapping(
                mapping.Src, currentLine.SrcLine, linesToAdd);

            currentLine.DstLine = Codice.CM.Client.Differences.Graphic.MappingUtils.AddLinesToMapping(
                mapping.Dst, currentLine.DstLine, linesToAdd);
        }

        /// <summary>
        /// Each assignment pre-increments from 0, so real line numbers start at 1 and 0 stays free
        /// to mark rows where a contributor has no line.
        /// </summary>
        private class Line
        {
            internal int BaseLine { get; set; }
            internal int SrcLine { get; set; }
            internal int DstLine { get; set; }
        }
    }
}
