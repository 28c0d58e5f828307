/*
 * Builds everything a three-pane semantic merge view (source, base, destination, plus a result
 * pane) needs to draw: colored line regions, inside-line regions, splitter regions, virtual-line
 * mappings and merge icons. SetContributors loads the three text files first. CalculateMergeInfo
 * then rebuilds per-declaration lookup caches from the diff and merge results. It runs a source
 * pass, a destination pass and two conflict passes, and each pass appends to region collections
 * held in shared fields. The passes use the caches to skip declarations another pass paints, to
 * choose border colors by conflict state and to find each declaration's counterpart in the result
 * tree. The filled collections go into a new DrawingInfo, which is returned.
 */
using System;
using System.Collections.Generic;
using System.IO;

using log4net;

using Codice.CM.Client.Differences;
using Codice.CM.Client.Differences.Graphic;
using Codice.CM.Client.Differences.Merge;
using Codice.CM.SemanticMerge;
using MergetoolGui.Merge;
using Codice.Tree;
using XDiffGui;
using XDiffGui.Semantic;

namespace Codice.CM.SemanticMerge.Gui.Model
{
    /// <summary>
    /// Instances keep state between calls: the three files set by SetContributors persist, while
    /// the caches, finders and region collections are rebuilt by each CalculateMergeInfo call.
    /// </summary>
    public class DrawingInfoCalculator
    {
        /// <summary>
        /// Each text property reads its whole file, from element 0 up to NumElements, and returns
        /// an empty string while SetContributors has not yet set that file.
        /// </summary>
        public string SrcText { get { return GetText(mSrcFile); } }
        public string BaseText { get { return GetText(mBaseFile); } }
        public string DstText { get { return GetText(mDstFile); } }

        /// <summary>
        /// The six caches are created once and are readonly; CalculateMergeInfo clears and refills
        /// them on every call rather than replacing them.
        /// </summary>
        public DrawingInfoCalculator(ColorConfiguration colorConfig)
        {
            mColorConfig = colorConfig;

            mSrcModifiedDifferencesCache = new Dictionary<long, DiffChanged>();
            mDstModifiedDifferencesCache = new Dictionary<long, DiffChanged>();
            mConflictsCache = new Dictionary<long, List<Conflict>>();
            mRenamedRenamedConflictsCache = new Dictionary<long, List<Conflict>>();
            mModifiedModifiedConflictsCache = new Dictionary<long, List<Conflict>>();
            mMovedMovedConflictsCache = new Dictionary<long, List<Conflict>>();
        }

        /// <summary>
        /// Must be called before CalculateMergeInfo, which reads mSrcFile, mBaseFile and mDstFile
        /// without checking for null. Each contributor's FileInfo supplies the file name and
        /// encoding, and all three files share the static comparison method.
        /// </summary>
        public void SetContributors(ItemContributors contributors)
        {
            mSrcFile = CreateFile(contributors.Src.FileInfo);
            mBaseFile = CreateFile(contributors.Base.FileInfo);
            mDstFile = CreateFile(contributors.Dst.FileInfo);
        }

        /// <summary>
        /// Expects SetContributors to have run and each tree to have a Declaration. The caches are
        /// built before any region is generated because every generator consults them. Each pass
        /// appends to the same region fields, so a pass that runs later only adds regions and never
        /// removes those added earlier.
        /// </summary>
        public DrawingInfo CalculateMergeInfo(
            TreeNode srcTree,
            TreeNode dstTree,
            TreeNode resultTree,
            SemanticMergeResult mergeResult,
            DiffResult srcDifferences,
            DiffResult dstDifferences)
        {
            // Initialise
            mSrcOperationsDiscarded = SemanticDiffCalculatorHelper.GetContainedDifferences(mergeResult.OperationsDiscarded, srcDifferences.Differences);

            // The result finder serves GetResultDeclaration; the source and destination finders
            // answer whether a declaration id is missing on that side, which is what the deleted
            // checks use.
            mSrcTreeNodeFinder = new TreeNodeFinder(srcTree);
            mDstTreeNodeFinder = new TreeNodeFinder(dstTree);
            mResultTreeNodeFinder = new TreeNodeFinder(resultTree);

            // Indexes the modified differences of each side by declaration id, so
            // GenerateMergeVirtualLinesMapping can tell whether both sides changed the same
            // declaration.
            mSrcModifiedDifferencesCache.Clear();
            mDstModifiedDifferencesCache.Clear();;
            DifferencesByIdCacheBuilder.Build(mSrcModifiedDifferencesCache, srcDifferences.Modified);
            DifferencesByIdCacheBuilder.Build(mDstModifiedDifferencesCache, dstDifferences.Modified);

            // Renamed-renamed conflicts are derived from the divergent moves. They get their own
            // cache below and are rendered in a separate conflict pass.
            List<Conflict> renamedRenamedConflicts = SemanticDiffCalculatorHelper
                .GetRenamedRenamedConflicts(mergeResult.DivergentMoved);

            // Clearing before Build keeps ids from a previous calculation from answering the
            // Is...Conflict queries for this one.
            mConflictsCache.Clear();
            mRenamedRenamedConflictsCache.Clear();
            mModifiedModifiedConflictsCache.Clear();
            mMovedMovedConflictsCache.Clear();
            ConflictsByIdCacheBuilder.Build(mConflictsCache, mergeResult.Conflicts);
            ConflictsByIdCacheBuilder.Build(mRenamedRenamedConflictsCache, renamedRenamedConflicts);
            ConflictsByIdCacheBuilder.Build(mModifiedModifiedConflictsCache, mergeResult.ModifiedModified);
            ConflictsByIdCacheBuilder.Build(mMovedMovedConflictsCache, mergeResult.DivergentMoved);

            // Graphic merge calculation
            mDeclarationMappings = new DeclarationThreeWayVirtualLinesMappings();
            // The region collections are new objects on every call rather than cleared ones, so a
            // DrawingInfo returned by an earlier call keeps its own collections unchanged.
            mMergeRegions = new MergeRegions();
            mInsideLineRegions = new MergeInsideLineRegions();
            mSplitterRegions = new SplitterRegions();

            ArgbColor srcColor = mColorConfig.SourceColor;
            ArgbColor baseColor = mColorConfig.BaseColor;
            ArgbColor dstColor = mColorConfig.DestinationColor;

            // Both two-way mappings put the base file on the left, so Left lists base lines and
            // Right lists contributor lines. The deleted, added and out-of-file moved steps use
            // them to place zero-height markers on the opposite pane.
            VirtualLinesMapping srcBaseMapping = GenerateVirtualLinesMapping(mBaseFile, mSrcFile, mColorConfig);
            VirtualLinesMapping baseDstMapping = GenerateVirtualLinesMapping(mBaseFile, mDstFile, mColorConfig);

            // Source pass: base is the left pane and source the right. SrcBase.Right serves as the
            // left splitter list because on the screen the base side of that splitter is on its
            // right. The Base and Result lists are shared with the destination pass, which appends
            // to them.
            GenerateRegionsForDifferences(
                mMergeRegions.Base,
                mMergeRegions.Src,
                mInsideLineRegions.Base,
                mInsideLineRegions.Src,
                mSplitterRegions.SrcBase.Right,
                mSplitterRegions.SrcBase.Left,
                mMergeRegions.Result,
                mInsideLineRegions.Result,
                srcDifferences,
                srcBaseMapping,
                mBaseFile,
                mSrcFile,
                srcTree.Declaration.FileIdentifier,
                baseColor,
                srcColor);
            // Destination pass with the same argument pattern, but BaseDst.Left is the left
            // splitter list. In a moved-moved conflict GenerateRegionsForMoved leaves out the base
            // move region on this pass, so the source pass paints that region only once.
            GenerateRegionsForDifferences(
                mMergeRegions.Base,
                mMergeRegions.Dst,
                mInsideLineRegions.Base,
                mInsideLineRegions.Dst,
                mSplitterRegions.BaseDst.Left,
                mSplitterRegions.BaseDst.Right,
                mMergeRegions.Result,
                mInsideLineRegions.Result,
                dstDifferences,
                baseDstMapping,
                mBaseFile,
                mDstFile,
                dstTree.Declaration.FileIdentifier,
                baseColor,
                dstColor);

            // The renamed-renamed conflicts are filtered out of the modified-modified list here
            // and handled by the second call below.
            List<Conflict> modifiedModifiedWithoutRenamedRenamedConflicts = SemanticDiffCalculatorHelper
                .GetModifiedModifiedWithoutRenamedRenamed(mergeResult.ModifiedModified, renamedRenamedConflicts);

            // Both conflict passes run after the contributor passes. Those earlier passes skip
            // declarations found in the modified-modified and renamed-renamed caches, so such
            // declarations receive their regions only from these calls.
            GenerateRegionsForModifiedModifiedConflicts(
                srcBaseMapping,
                baseDstMapping,
                modifiedModifiedWithoutRenamedRenamedConflicts,  //No need to generate here renamed-renamed conflicts
                srcDifferences,
                dstDifferences,
                mSrcFile,
                mBaseFile,
                mDstFile,
                srcTree.Declaration.FileIdentifier,
                dstTree.Declaration.FileIdentifier,
                srcColor,
                baseColor,
                dstColor);
            // Renamed-renamed conflicts go through the same three-way text merge rendering as
            // modified-modified ones.
            GenerateRegionsForModifiedModifiedConflicts(
                srcBaseMapping,
                baseDstMapping,
                renamedRenamedConflicts,
                srcDifferences,
                dstDifferences,
                mSrcFile,
                mBaseFile,
                mDstFile,
                srcTree.Declaration.FileIdentifier,
                dstTree.Declaration.FileIdentifier,
                srcColor,
                baseColor,
                dstColor);

            // The whole-file three-way mapping is computed from the full texts here. It is
            // separate from the per-declaration mappings collected in mDeclarationMappings during
            // the passes.
            DrawingInfo drawingInfo = new DrawingInfo(
                GenerateMergeVirtualLinesMapping(mSrcFile, mBaseFile, mDstFile),
                mDeclarationMappings,
                mMergeRegions,
                mInsideLineRegions,
                mSplitterRegions);

            // Merge icons are computed from the trees and diff results only; they do not read the
            // regions built above.
            drawingInfo.MergeIcons = MergeIconsCalculator.GenerateMergeIcons(
                resultTree,
                mergeResult,
                srcDifferences,
                dstDifferences,
                srcTree.Declaration.FileIdentifier,
                dstTree.Declaration.FileIdentifier);

            return drawingInfo;
        }

        /// <summary>
        /// Paints one contributor's differences against base, with base as the left pane and the
        /// contributor as the right. The order is deleted, added, moves that are only renames,
        /// modifications that are not moves, moves within the file (diffed too when renamed or
        /// modified), and moves across files. Every step appends into the caller's lists.
        /// </summary>
        private void GenerateRegionsForDifferences(
            List<ColorTextRegion> leftRegions,
            List<ColorTextRegion> rightRegions,
            Dictionary<int, List<ColorInsideLineTextRegion>> leftInsideRegions,
            Dictionary<int, List<ColorInsideLineTextRegion>> rightInsideRegions,
            List<ColorTextRegion> leftSplitterRegions,
            List<ColorTextRegion> rightSplitterRegions,
            List<ColorTextRegion> resultRegions,
            Dictionary<int, List<ColorInsideLineTextRegion>> resultInsideRegions,
            DiffResult diffResult,
            VirtualLinesMapping leftRightMapping,
            TextFile leftFile,
            TextFile rightFile,
            string fileIdentifier,
            ArgbColor leftTextBoxColor,
            ArgbColor rightTextBoxColor)
        {
            // GetDiffColor derives a diff shade from each pane's base color. Deleted and added
            // regions use these shades, and the deleted step derives its delete color from the
            // left shade once more.
            ArgbColor leftDeleteColor = ColorConfiguration.Value.GetDiffColor(leftTextBoxColor);
            ArgbColor rightDeleteColor = ColorConfiguration.Value.GetDiffColor(rightTextBoxColor);

            GenerateRegionsForDeleted(
                leftRegions,
                rightRegions,
                leftSplitterRegions,
                rightSplitterRegions,
                diffResult.Deleted,
                leftRightMapping,
                leftDeleteColor,
                rightDeleteColor);

            GenerateRegionsForAdded(
                leftRegions,
                rightRegions,
                leftSplitterRegions,
                rightSplitterRegions,
                resultRegions,
                diffResult.Added,
                leftRightMapping,
                leftDeleteColor,
                rightDeleteColor);

            // Moves that are only renames are handed to the modified step with isMoved false, so
            // they get border and result regions like any other edit.
            List<DiffChanged> onlyRenamedDifferences = SemanticDiffCalculatorHelper.GetOnlyRenamed(diffResult.Moved);
            GenerateRegionsForModified(
                leftRegions,
                rightRegions,
                leftInsideRegions,
                rightInsideRegions,
                leftSplitterRegions,
                rightSplitterRegions,
                resultRegions,
                resultInsideRegions,
                onlyRenamedDifferences,
                leftFile,
                rightFile,
                leftTextBoxColor,
                rightTextBoxColor,
                false);

            // Modifications whose declaration also appears among the moves are excluded here;
            // GenerateRegionsForMoved diffs those itself.
            List<DiffChanged> modifiedWithoutMoved = SemanticDiffCalculatorHelper.GetModifiedWithoutMoved(diffResult.Modified, diffResult.Moved);
            GenerateRegionsForModified(
                leftRegions,
                rightRegions,
                leftInsideRegions,
                rightInsideRegions,
                leftSplitterRegions,
                rightSplitterRegions,
                resultRegions,
                resultInsideRegions,
                modifiedWithoutMoved,
                leftFile,
                rightFile,
                leftTextBoxColor,
                rightTextBoxColor,
                false);

            // The remaining real moves are split by whether the declaration stays in this file.
            // Inside moves are painted on both panes; outside moves are painted on one pane with a
            // marker on the other.
            List<DiffMoved> movedWithoutOnlyRenamed = SemanticDiffCalculatorHelper.GetMovedWithoutOnlyRenamed(diffResult.Moved);
            List<DiffMoved> insideFileMovedDifferences;
            List<DiffMoved> outsideFileMovedDifferences;
            SemanticDiffCalculatorHelper.GetInsideOutsideFileDifferences(movedWithoutOnlyRenamed, out insideFileMovedDifferences, out outsideFileMovedDifferences);

            GenerateRegionsForMoved(
                leftRegions,
                rightRegions,
                leftInsideRegions,
                rightInsideRegions,
                leftSplitterRegions,
                rightSplitterRegions,
                resultRegions,
                resultInsideRegions,
                insideFileMovedDifferences,
                diffResult.Modified,
                leftFile,
                rightFile,
                leftTextBoxColor,
                rightTextBoxColor);

            GenerateRegionsForMovedOutOfFile(
                leftRegions,
                rightRegions,
                leftSplitterRegions,
                rightSplitterRegions,
                outsideFileMovedDifferences,
                leftRightMapping,
                fileIdentifier,
                leftTextBoxColor,
                rightTextBoxColor);
        }

        private void GenerateRegionsForDeleted(
            List<ColorTextRegion> leftRegion,
            List<ColorTextRegion> rightRegion,
            List<ColorTextRegion> leftSplitterRegion,
            List<ColorTextRegion> rightSplitterRegion,
            List<Difference> differences,
            VirtualLinesMapping mapping,
            ArgbColor leftColor,
            ArgbColor rightColor)
        {
            // The delete color is derived from leftColor, which GenerateRegionsForDifferences
            // already passed through GetDiffColor.
            ArgbColor leftDeleteColor = ColorConfiguration.Value.GetDeleteDiffColor(leftColor);

            foreach (Difference difference in differences)
            {
                // List.IndexOf turns the base line into a virtual-line index, or -1 when the line
                // is not in the list. FindNearestLine then resolves that index in the right list
                // to the line where the marker sits.
                int startLine = mapping.Left.IndexOf(difference.Declaration.LocationSpan.StartLine);
                int deletedLine = MappingUtils.FindNearestLine(mapping.Right, startLine);

                // The border color stays null unless mConflictsCache has an entry for the
                // declaration. The splitter color falls back to MergeAutomaticConflictColor
                // instead.
                ArgbColor borderColor = GetBorderRegionColor(difference.Declaration);

                leftRegion.Add(new ColorTextRegion(
                    difference.Declaration.LocationSpan.StartLine,
                    difference.Declaration.LocationSpan.EndLine + 1,
                    leftDeleteColor,
                    borderColor));
                rightRegion.Add(new ColorTextRegion(deletedLine, deletedLine, rightColor, borderColor));

                ArgbColor splitterColor = GetSplitterRegionColor(difference.Declaration);

                leftSplitterRegion.Add(new ColorTextRegion(
                    difference.Declaration.LocationSpan.StartLine,
                    difference.Declaration.LocationSpan.EndLine + 1,
                    splitterColor,
                    borderColor));
                rightSplitterRegion.Add(new ColorTextRegion(deletedLine, deletedLine, splitterColor, borderColor));
            }
        }

        /// <summary>
        /// Mirror of the deleted step: the full span is painted on the right (contributor) pane and
        /// a zero-height marker on the left. A result-pane region is added as well when the
        /// declaration maps to the result tree.
        /// </summary>
        private void GenerateRegionsForAdded(
            List<ColorTextRegion> leftRegion,
            List<ColorTextRegion> rightRegion,
            List<ColorTextRegion> leftSplitterRegion,
            List<ColorTextRegion> rightSplitterRegion,
            List<ColorTextRegion> resultRegion,
            List<Difference> differences,
            VirtualLinesMapping mapping,
            ArgbColor leftColor,
            ArgbColor rightColor)
        {
            foreach (Difference difference in differences)
            {
                // The lookup runs the other way from deletion: the contributor line is found in
                // mapping.Right, and the marker line is resolved in mapping.Left.
                int startLine = mapping.Right.IndexOf(difference.Declaration.LocationSpan.StartLine);
                int insertedLine = MappingUtils.FindNearestLine(mapping.Left, startLine);

                ArgbColor borderColor = GetBorderRegionColor(difference.Declaration);

                leftRegion.Add(new ColorTextRegion(insertedLine, insertedLine, leftColor, borderColor));
                rightRegion.Add(new ColorTextRegion(
                    difference.Declaration.LocationSpan.StartLine,
                    difference.Declaration.LocationSpan.EndLine + 1,
                    rightColor,
                    borderColor));

                ArgbColor splitterColor = GetSplitterRegionColor(difference.Declaration);

                leftSplitterRegion.Add(new ColorTextRegion(insertedLine, insertedLine, splitterColor, borderColor));
                rightSplitterRegion.Add(new ColorTextRegion(
                    difference.Declaration.LocationSpan.StartLine,
                    difference.Declaration.LocationSpan.EndLine + 1,
                    splitterColor,
                    borderColor));

                // A null result means the change was discarded as identical on both sides without
                // a conflict, or that the id is absent from the result tree; no result region is
                // painted then.
                Declaration resultDeclaration = GetResultDeclaration(difference);
                if (resultDeclaration == null)
                    continue;

                resultRegion.Add(new ColorTextRegion(
                    resultDeclaration.LocationSpan.StartLine,
                    resultDeclaration.LocationSpan.EndLine + 1,
                    rightColor,
                    borderColor));
            }
        }

        /// <summary>
        /// Shared by the rename-only and modified steps (isMoved false) and by
        /// GenerateRegionsForMoved (isMoved true). Per difference, it adds border regions,
        /// registers a three-way mapping for the declaration, diffs the text inside the declaration
        /// and adds a splitter region for every diff region. It then copies the right-side regions
        /// into the result pane, shifted to the result declaration's position.
        /// </summary>
        private void GenerateRegionsForModified(
            List<ColorTextRegion> leftRegions,
            List<ColorTextRegion> rightRegions,
            Dictionary<int, List<ColorInsideLineTextRegion>> leftInsideRegions,
            Dictionary<int, List<ColorInsideLineTextRegion>> rightInsideRegions,
            List<ColorTextRegion> leftSplitterRegions,
            List<ColorTextRegion> rightSplitterRegions,
            List<ColorTextRegion> resultRegions,
            Dictionary<int, List<ColorInsideLineTextRegion>> resultInsideRegions,
            List<DiffChanged> differences,
            TextFile leftFile,
            TextFile rightFile,
            ArgbColor leftTextBoxColor,
            ArgbColor rightTextBoxColor,
            bool isMoved)
        {
            foreach (DiffChanged difference in differences)
            {
                // When in a merge with conflicts, ignore already rendered diffs
                if (IsInModifiedModifiedConflict(difference.Declaration)
                    || IsInRenamedRenamedConflict(difference.Declaration))
                    continue;

                // With isMoved true, GenerateRegionsForMoved has already added full-span regions
                // with this border color, so the border regions are not added a second time.
                if (!isMoved)
                {
                    GenerateBorderRegionsForModified(
                        difference,
                        leftRegions,
                        rightRegions,
                        leftSplitterRegions,
                        rightSplitterRegions,
                        rightFile,
                        leftTextBoxColor);
                }

                // Stored per declaration id so the view can align the three panes inside this
                // declaration.
                mDeclarationMappings.AddThreeWayVirtualLinesMapping(
                    difference.Declaration.Id,
                    GenerateMergeVirtualLinesMapping(difference, leftFile, rightFile));

                DiffRegions diffRegions = new DiffRegions();
                DiffInsideLineRegions diffInsideLineRegions = new DiffInsideLineRegions();

                // Containers are diffed as their opening text and their closing text separately;
                // other declarations are diffed over their whole line span.
                if (ContainerDeclaration.IsContainer(difference.Declaration))
                {
                    GenerateRegionsForContainerModified(
                        diffRegions,
                        diffInsideLineRegions,
                        difference,
                        leftFile,
                        rightFile,
                        leftTextBoxColor,
                        rightTextBoxColor);
                }
                else
                {
                    GenerateRegionsForSingleModified(
                        diffRegions,
                        diffInsideLineRegions,
                        difference,
                        leftFile,
                        rightFile,
                        leftTextBoxColor,
                        rightTextBoxColor);
                }

                leftRegions.AddRange(diffRegions.Left);
                rightRegions.AddRange(diffRegions.Right);

                // Inside-line regions are keyed by line number and merged into the caller's
                // dictionaries.
                leftInsideRegions.AddRange(diffInsideLineRegions.Left);
                rightInsideRegions.AddRange(diffInsideLineRegions.Right);

                // Each diff region on either side gets a splitter region with the same span in
                // MergeAutomaticConflictColor and no border color.
                foreach (ColorTextRegion rightRegion in diffRegions.Left)
                {
                    leftSplitterRegions.Add(new ColorTextRegion(
                        rightRegion.InitialLine,
                        rightRegion.EndLine,
                        mColorConfig.MergeAutomaticConflictColor));
                }

                foreach (ColorTextRegion leftRegion in diffRegions.Right)
                {
                    rightSplitterRegions.Add(new ColorTextRegion(
                        leftRegion.InitialLine,
                        leftRegion.EndLine,
                        mColorConfig.MergeAutomaticConflictColor));
                }

                Declaration resultDeclaration = GetResultDeclaration(difference);
                if (resultDeclaration == null)
                    continue;

                // The result border region goes in before the shifted change regions and, like the
                // pane borders, is skipped for moves.
                if (!isMoved)
                    GenerateBorderRegionsForModified(difference, resultDeclaration, resultRegions);

                // Only the right-side (contributor) regions are copied into the result pane. Their
                // lines are rebased from the contributor declaration onto the result declaration.
                AddChangesFromDestinationInResult(
                    difference.Declaration,
                    resultDeclaration,
                    diffRegions.Right,
                    diffInsideLineRegions.Right,
                    resultRegions,
                    resultInsideRegions);
            }
        }

        /// <summary>
        /// Used only by the modified-modified conflict pass. Each source region is shifted from the
        /// diff declaration's coordinates to the result declaration's coordinates. If an
        /// inside-line entry already exists at the target line, a warning is logged and that entry
        /// is removed, so neither list stays on that line.
        /// </summary>
        static void AddChangesFromSourceInResult(
            Declaration diffDeclaration,
            Declaration resultDeclaration,
            List<ColorTextRegion> srcRegions,
            Dictionary<int, List<ColorInsideLineTextRegion>> srcInsideLineRegions,
            List<ColorTextRegion> resultRegions,
            Dictionary<int, List<ColorInsideLineTextRegion>> resultInsideRegions)
        {
            foreach (ColorTextRegion region in srcRegions)
            {
                //if we are in block moved declarations the color is the original moved color
                // or the lines have been added to identify the moved declaration
                if (region.BorderColor != null)
                    continue;

                int referenceStartLine;
                int resultReferenceStartLine;
                GetReferenceStartLines(diffDeclaration, resultDeclaration, region.InitialLine, out referenceStartLine, out resultReferenceStartLine);

                int resultInitialLine = resultReferenceStartLine + (region.InitialLine - referenceStartLine);

                resultRegions.Add(new ColorTextRegion(
                    resultInitialLine,
                    resultReferenceStartLine + (region.EndLine - referenceStartLine),
                    region.Color,
                    region.BorderColor));

                List<ColorInsideLineTextRegion> insideLineRegions;
                // Inside-line regions are only looked up at each region's start line, so entries
                // keyed on other lines of a multi-line region are not copied here.
                if (!srcInsideLineRegions.TryGetValue(region.InitialLine, out insideLineRegions))
                    continue;

                if (resultInsideRegions.ContainsKey(resultInitialLine))
                {
                    mLog.Warn("We are missing the inside line regions in the result textbox");
                    resultInsideRegions.Remove(resultInitialLine);
                    continue;
                }

                resultInsideRegions.Add(resultInitialLine, insideLineRegions);
            }
        }

        /// <summary>
        /// Unlike the source variant, this copies every region, including bordered ones. It walks
        /// the inside-line dictionary on its own, so every keyed line is rebased, not just the
        /// start lines of regions. An existing entry at a target line is handled the same way: a
        /// warning is logged and the entry is removed.
        /// </summary>
        static void AddChangesFromDestinationInResult(
            Declaration diffDeclaration,
            Declaration resultDeclaration,
            List<ColorTextRegion> dstRegions,
            Dictionary<int, List<ColorInsideLineTextRegion>> dstInsideLineRegions,
            List<ColorTextRegion> resultRegions,
            Dictionary<int, List<ColorInsideLineTextRegion>> resultInsideRegions)
        {
            foreach (ColorTextRegion region in dstRegions)
            {
                int referenceStartLine;
                int resultReferenceStartLine;

                GetReferenceStartLines(
                    diffDeclaration, resultDeclaration, region.InitialLine, out referenceStartLine, out resultReferenceStartLine);

                resultRegions.Add(new ColorTextRegion(
                    resultReferenceStartLine + (region.InitialLine - referenceStartLine),
                    resultReferenceStartLine + (region.EndLine - referenceStartLine),
                    region.Color,
                    region.BorderColor));
            }

            foreach (KeyValuePair<int, List<ColorInsideLineTextRegion>> pair in dstInsideLineRegions)
            {
                int referenceStartLine;
                int resultReferenceStartLine;
                GetReferenceStartLines(
                    diffDeclaration, resultDeclaration, pair.Key, out referenceStartLine, out resultReferenceStartLine);

                int newLine = resultReferenceStartLine + (pair.Key - referenceStartLine);
                if (resultInsideRegions.ContainsKey(newLine))
                {
                    mLog.Warn("We are missing the inside line regions in the result textbox");
                    resultInsideRegions.Remove(newLine);
                    continue;
                }

                resultInsideRegions.Add(newLine, pair.Value);
            }
        }

        static void GetReferenceStartLines(
            Declaration declaration,
            Declaration resultDeclaration,
            int textRegionLine,
            out int declarationStartLine,
            out int resultDeclarationStartLine)
        {
            // Anchoring on the closing part keeps lines there aligned even when the container's
            // body has a different length in the result. The casts require resultDeclaration to be
            // a ContainerDeclaration whenever declaration is one; otherwise an
            // InvalidCastException is thrown.
            bool isContainerStartRegion =
                ContainerDeclaration.IsContainer(declaration)
                && textRegionLine >= ((ContainerDeclaration)declaration).GetEndStartLine();

            declarationStartLine = isContainerStartRegion ?
                ((ContainerDeclaration)declaration).GetEndStartLine() :
                declaration.LocationSpan.StartLine;

            resultDeclarationStartLine = isContainerStartRegion ?
                ((ContainerDeclaration)resultDeclaration).GetEndStartLine() :
                resultDeclaration.LocationSpan.StartLine;
        }

        /// <summary>
        /// Adds an EmptyColor region over the whole result declaration only to carry the conflict
        /// border. A null border color, which means no entry in mConflictsCache, adds nothing.
        /// </summary>
        void GenerateBorderRegionsForModified(
            DiffChanged diff,
            Declaration resultDeclaration,
            List<ColorTextRegion> resultRegions)
        {
            ArgbColor borderRegionColor = GetBorderRegionColor(diff.Declaration);
            if (borderRegionColor == null)
                return;

            resultRegions.Add(new ColorTextRegion(
                resultDeclaration.LocationSpan.StartLine,
                resultDeclaration.LocationSpan.EndLine + 1,
                mColorConfig.EmptyColor,
                borderColor: borderRegionColor));
        }

        /// <summary>
        /// Adds border-only regions on the contributor pane and on both splitter sides. Nothing is
        /// added when the declaration has no conflict entry, because GetBorderRegionColor then
        /// returns null.
        /// </summary>
        void GenerateBorderRegionsForModified(
            DiffChanged diff,
            List<ColorTextRegion> leftRegions,
            List<ColorTextRegion> rightRegions,
            List<ColorTextRegion> leftSplitterRegions,
            List<ColorTextRegion> rightSplitterRegions,
            TextFile rightFile,
            ArgbColor leftTextBoxColor)
        {
            ArgbColor borderRegionColor = GetBorderRegionColor(diff.Declaration);
            if (borderRegionColor == null)
                return;

            // True on the source pass, where the right pane is the source file; the deleted check
            // below then looks at the opposite contributor.
            bool isSourceContributor = mSrcFile == rightFile;

            // Only when a conflict spans different declarations is the base span bordered too. It
            // is filled with the delete color when the other contributor's tree has no node for
            // the declaration id, and with EmptyColor otherwise.
            if (IsInvolvedInAConflictThatAffectsToDifferentDeclarations(diff.Declaration))
            {
                bool deleted = isSourceContributor ? IsDstDeletedDifference(diff.Declaration) : IsSrcDeletedDifference(diff.Declaration);
                leftRegions.Add(new ColorTextRegion(
                    diff.BaseDeclaration.LocationSpan.StartLine,
                    diff.BaseDeclaration.LocationSpan.EndLine + 1,
                    deleted ? ColorConfiguration.Value.GetDeleteDiffColor(leftTextBoxColor) : mColorConfig.EmptyColor,
                    borderRegionColor));
            }

            rightRegions.Add(new ColorTextRegion(
                    diff.Declaration.LocationSpan.StartLine,
                    diff.Declaration.LocationSpan.EndLine + 1,
                    mColorConfig.EmptyColor,
                    borderRegionColor));

            leftSplitterRegions.Add(new ColorTextRegion(
                    diff.BaseDeclaration.LocationSpan.StartLine,
                    diff.BaseDeclaration.LocationSpan.EndLine + 1,
                    mColorConfig.EmptyColor,
                    borderRegionColor));

            rightSplitterRegions.Add(new ColorTextRegion(
                    diff.Declaration.LocationSpan.StartLine,
                    diff.Declaration.LocationSpan.EndLine + 1,
                    mColorConfig.EmptyColor,
                    borderRegionColor));
        }

        /// <summary>
        /// If both sides modified the declaration id, the mapping merges both text diffs using the
        /// real source, base and destination files, whatever leftFile and rightFile are. Otherwise
        /// only this contributor's diff is used.
        /// </summary>
        ThreeWayVirtualLinesMapping GenerateMergeVirtualLinesMapping(
            DiffChanged diff, TextFile leftFile, TextFile rightFile)
        {
            DiffChanged srcDifference = GetSrcModifiedDifference(diff.Declaration);
            DiffChanged dstDifference = GetDstModifiedDifference(diff.Declaration);

            if (srcDifference == null || dstDifference == null)
                return GenerateMergeVirtualLinesMappingFromOne(diff, leftFile, rightFile);

            return GenerateMergeVirtualLinesMappingFromBoth(srcDifference, dstDifference, mSrcFile, mBaseFile, mDstFile);
        }

        ThreeWayVirtualLinesMapping GenerateMergeVirtualLinesMappingFromOne(
            DiffChanged diff, TextFile leftFile, TextFile rightFile)
        {
            // Decides which side the diff belongs to, and from that which other side's tree to
            // check for a deletion.
            bool isSourceContributor = mSrcFile == rightFile;
            List<DifferencesBlock> diffBlocks = GenerateTextBlockDiffsForModified(diff, leftFile, rightFile);

            // When the other contributor deleted the declaration, the mapping is built from the
            // raw diff blocks with the base and contributor span lengths. Otherwise the blocks are
            // first turned into one-sided conflicts.
            bool deleted = isSourceContributor ? IsDstDeletedDifference(diff.Declaration) : IsSrcDeletedDifference(diff.Declaration);
            if (deleted)
            {
                return ThreeWayMappingCalculator.CalculateMapping(
                    diffBlocks,
                    diff.BaseDeclaration.LocationSpan.StartLine,
                    diff.BaseDeclaration.LocationSpan.Length,
                    diff.Declaration.LocationSpan.Length,
                    isSourceContributor);
            }

            ConflictCollection textConflicts = FileMerge.GenerateConflictsFromOne(diffBlocks, isSourceContributor);

            return ThreeWayMappingCalculator.CalculateMapping(
                textConflicts,
                diff.BaseDeclaration.LocationSpan.StartLine,
                diff.BaseDeclaration.LocationSpan.Length);
        }

        /// <summary>
        /// Convenience overload for callers that only need the mapping; the text conflicts are
        /// discarded.
        /// </summary>
        static ThreeWayVirtualLinesMapping GenerateMergeVirtualLinesMappingFromBoth(
            DiffChanged srcDifference, DiffChanged dstDifference, TextFile srcFile, TextFile baseFile, TextFile dstFile)
        {
            ConflictCollection unused;
            return GenerateMergeVirtualLinesMappingFromBoth(
                srcDifference, dstDifference, srcFile, baseFile, dstFile, out unused);
        }

        /// <summary>
        /// Diffs base against source and base against destination within the declaration, merges
        /// the two block lists into text conflicts and maps them. The anchor is the start line and
        /// length of the source difference's base declaration.
        /// </summary>
        static ThreeWayVirtualLinesMapping GenerateMergeVirtualLinesMappingFromBoth(
            DiffChanged srcDifference, DiffChanged dstDifference, TextFile srcFile, TextFile baseFile, TextFile dstFile, out ConflictCollection textConflicts)
        {

            List<DifferencesBlock> srcDifferences = GenerateTextBlockDiffsForModified(srcDifference, baseFile, srcFile);
            List<DifferencesBlock> dstDifferences = GenerateTextBlockDiffsForModified(dstDifference, baseFile, dstFile);

            textConflicts = FileMerge.GenerateConflictsFromBoth(
                    srcDifferences, dstDifferences, /*inverseFileMerge=*/ false);

            return ThreeWayMappingCalculator.CalculateMapping(
                textConflicts,
                srcDifference.BaseDeclaration.LocationSpan.StartLine,
                srcDifference.BaseDeclaration.LocationSpan.Length);
        }

        /// <summary>
        /// Both calls append to the same DiffRegions and inside-line regions. The first compares
        /// the opening Text anchored at StartLine, the second the EndText anchored at
        /// GetEndStartLine, so the regions land on real file lines.
        /// </summary>
        static void GenerateRegionsForContainerModified(
            DiffRegions diffRegions,
            DiffInsideLineRegions insideLineRegions,
            DiffChanged difference,
            TextFile leftFile,
            TextFile rightFile,
            ArgbColor leftTextBoxColor,
            ArgbColor rightTextBoxColor)
        {
            ContainerDeclaration baseContainer = (ContainerDeclaration)difference.BaseDeclaration;
            ContainerDeclaration diffContainer = (ContainerDeclaration)difference.Declaration;

            TextBlockDiffsCalculator.GenerateTextBlockDiffs(
                diffRegions,
                insideLineRegions,
                leftFile,
                rightFile,
                mComparisonMethod,
                baseContainer.Text,
                baseContainer.LocationSpan.StartLine,
                diffContainer.Text,
                diffContainer.LocationSpan.StartLine,
                leftTextBoxColor,
                rightTextBoxColor);

            TextBlockDiffsCalculator.GenerateTextBlockDiffs(
                diffRegions,
                insideLineRegions,
                leftFile,
                rightFile,
                mComparisonMethod,
                baseContainer.EndText,
                baseContainer.GetEndStartLine(),
                diffContainer.EndText,
                diffContainer.GetEndStartLine(),
                leftTextBoxColor,
                rightTextBoxColor);
        }

        /// <summary>
        /// Extracts each side's declaration text from StartLine up to one past EndLine, the same
        /// exclusive end that GetText uses with NumElements. The start lines are passed so the
        /// regions come back in file coordinates.
        /// </summary>
        static void GenerateRegionsForSingleModified(
            DiffRegions diffRegions,
            DiffInsideLineRegions insideLineRegions,
            DiffChanged difference,
            TextFile leftFile,
            TextFile rightFile,
            ArgbColor leftTextBoxColor,
            ArgbColor rightTextBoxColor)
        {
            string leftContentToMerge = leftFile.GetContent(
                difference.BaseDeclaration.LocationSpan.StartLine,
                difference.BaseDeclaration.LocationSpan.EndLine + 1);
            int baseDeclarationLine = difference.BaseDeclaration.LocationSpan.StartLine;

            string rightContentToMerge = rightFile.GetContent(
                difference.Declaration.LocationSpan.StartLine,
                difference.Declaration.LocationSpan.EndLine + 1);
            int declarationLine = difference.Declaration.LocationSpan.StartLine;

            TextBlockDiffsCalculator.GenerateTextBlockDiffs(
                diffRegions,
                insideLineRegions,
                leftFile,
                rightFile,
                mComparisonMethod,
                leftContentToMerge,
                baseDeclarationLine,
                rightContentToMerge,
                declarationLine,
                leftTextBoxColor,
                rightTextBoxColor);
        }

        /// <summary>
        /// Paints moves within the file: the base span and the contributor span in move colors,
        /// splitter regions in DiffLinesMoveColor, and a result region when the move is allowed
        /// there. Moves that are also renamed, or also modified, are collected and diffed
        /// afterwards through GenerateRegionsForModified with isMoved true.
        /// </summary>
        void GenerateRegionsForMoved(
            List<ColorTextRegion> leftRegions,
            List<ColorTextRegion> rightRegions,
            Dictionary<int, List<ColorInsideLineTextRegion>> leftInsideRegions,
            Dictionary<int, List<ColorInsideLineTextRegion>> rightInsideRegions,
            List<ColorTextRegion> leftSplitterRegions,
            List<ColorTextRegion> rightSplitterRegions,
            List<ColorTextRegion> resultRegions,
            Dictionary<int, List<ColorInsideLineTextRegion>> resultInsideRegions,
            List<DiffMoved> differences,
            List<DiffChanged> modifiedDifferences,
            TextFile leftFile,
            TextFile rightFile,
            ArgbColor leftTextBoxColor,
            ArgbColor rightTextBoxColor)
        {
            ArgbColor leftMovedColor = ColorConfiguration.Value.GetMoveColor(leftTextBoxColor);
            ArgbColor rightMovedColor = ColorConfiguration.Value.GetMoveColor(rightTextBoxColor);

            // DiffMoved entries are stored as DiffChanged, so every move passes through the
            // modified path with its own base and declaration spans.
            List<DiffChanged> relatedDifferences = new List<DiffChanged>();

            foreach (DiffMoved difference in differences)
            {
                // When in a merge with conflicts, ignore already rendered diffs
                if (IsInModifiedModifiedConflict(difference.Declaration)
                    || IsInRenamedRenamedConflict(difference.Declaration))
                    continue;

                ArgbColor borderColor = GetBorderRegionColor(difference.Declaration);

                bool isSourceContributor = mSrcFile == rightFile;
                // The source pass always paints the base span. The destination pass skips it for
                // moved-moved conflicts, so the shared base pane shows such a move once.
                bool showMoveInBase = isSourceContributor || !IsInMovedMovedConflict(difference.Declaration);

                // Generate base regions
                if (showMoveInBase)
                {
                    leftRegions.Add(new ColorTextRegion(
                        difference.BaseDeclaration.LocationSpan.StartLine,
                        difference.BaseDeclaration.LocationSpan.EndLine + 1,
                        leftMovedColor,
                        borderColor));
                }

                // Both contributors
                rightRegions.Add(new ColorTextRegion(
                    difference.Declaration.LocationSpan.StartLine,
                    difference.Declaration.LocationSpan.EndLine + 1,
                    rightMovedColor,
                    borderColor));

                // Both splitter sides use DiffLinesMoveColor, whatever the pane colors are.
                ArgbColor splitterColor = mColorConfig.DiffLinesMoveColor;

                leftSplitterRegions.Add(new ColorTextRegion(
                    difference.BaseDeclaration.LocationSpan.StartLine,
                    difference.BaseDeclaration.LocationSpan.EndLine + 1,
                    splitterColor,
                    borderColor));

                rightSplitterRegions.Add(new ColorTextRegion(
                    difference.Declaration.LocationSpan.StartLine,
                    difference.Declaration.LocationSpan.EndLine + 1,
                    splitterColor,
                    borderColor));

                if (ShouldGenerateResultRegionForMoved(difference.Declaration, isSourceContributor))
                {
                    // Result regions
                    Declaration resultDeclaration = GetResultDeclaration(difference);

                    if (resultDeclaration != null)
                    {
                        resultRegions.Add(new ColorTextRegion(
                            resultDeclaration.LocationSpan.StartLine,
                            resultDeclaration.LocationSpan.EndLine + 1,
                            rightMovedColor,
                            borderColor));
                    }
                }

                // A move is diffed when it includes a rename or when the modified list has a
                // difference for the same declaration id; a pure move shows only its move
                // coloring.
                bool shouldDiff = MovedTypesOperator.ContainsAny(difference.MovedType, MovedType.Renamed) ||
                    SemanticDiffCalculatorHelper.ContainsDifferenceForDeclaration(modifiedDifferences, difference.Declaration.Id);

                if (shouldDiff)
                    relatedDifferences.Add(difference);
            }

            if (relatedDifferences.Count > 0)
            {
                GenerateRegionsForModified(
                    leftRegions,
                    rightRegions,
                    leftInsideRegions,
                    rightInsideRegions,
                    leftSplitterRegions,
                    rightSplitterRegions,
                    resultRegions,
                    resultInsideRegions,
                    relatedDifferences,
                    leftFile,
                    rightFile,
                    leftTextBoxColor,
                    rightTextBoxColor,
                    true);
            }
        }

        /// <summary>
        /// Handles declarations moved into or out of this file. The side that holds the declaration
        /// gets a full move region, and the other splitter side gets a zero-height marker at the
        /// nearest mapped line. No result region is added here.
        /// </summary>
        void GenerateRegionsForMovedOutOfFile(
            List<ColorTextRegion> leftRegions,
            List<ColorTextRegion> rightRegions,
            List<ColorTextRegion> leftSplitterRegions,
            List<ColorTextRegion> rightSplitterRegions,
            List<DiffMoved> differences,
            VirtualLinesMapping leftRightMapping,
            string fileIdentifier,
            ArgbColor leftTextBoxColor,
            ArgbColor rightTextBoxColor)
        {
            ArgbColor leftMovedColor = ColorConfiguration.Value.GetMoveColor(leftTextBoxColor);
            ArgbColor rightMovedColor = ColorConfiguration.Value.GetMoveColor(rightTextBoxColor);

            foreach (DiffMoved difference in differences)
            {
                // When in a merge with conflicts, ignore already rendered diffs
                if (IsInModifiedModifiedConflict(difference.Declaration)
                    || IsInRenamedRenamedConflict(difference.Declaration))
                    continue;

                ArgbColor borderColor = GetBorderRegionColor(difference.Declaration);

                // A base declaration in this file means it moved out, so it is painted on base.
                // Otherwise it moved in from another file and is painted on the contributor pane.
                if (difference.BaseDeclaration.FileIdentifier == fileIdentifier)
                {
                    // Generate base regions
                    leftRegions.Add(new ColorTextRegion(
                        difference.BaseDeclaration.LocationSpan.StartLine,
                        difference.BaseDeclaration.LocationSpan.EndLine + 1,
                        leftMovedColor,
                        borderColor));

                    leftSplitterRegions.Add(new ColorTextRegion(
                        difference.BaseDeclaration.LocationSpan.StartLine,
                        difference.BaseDeclaration.LocationSpan.EndLine + 1,
                        mColorConfig.TransparentMultifileMovedColor,
                        borderColor));

                    // Same base-to-contributor translation as the deleted step; the marker goes on
                    // the right splitter.
                    int srcLine = leftRightMapping.Left.IndexOf(difference.BaseDeclaration.LocationSpan.StartLine);
                    int dstLine = MappingUtils.FindNearestLine(leftRightMapping.Right, srcLine);
                    
                    rightSplitterRegions.Add(new ColorTextRegion(
                        dstLine,
                        dstLine,
                        mColorConfig.TransparentMultifileMovedColor,
                        borderColor));
                    continue;
                }

                // Generate destination regions
                {
                    rightRegions.Add(new ColorTextRegion(
                        difference.Declaration.LocationSpan.StartLine,
                        difference.Declaration.LocationSpan.EndLine + 1,
                        rightMovedColor,
                        borderColor));

                    rightSplitterRegions.Add(new ColorTextRegion(
                        difference.Declaration.LocationSpan.StartLine,
                        difference.Declaration.LocationSpan.EndLine + 1,
                        mColorConfig.TransparentMultifileMovedColor,
                        borderColor));

                    // The reverse translation: the contributor line is looked up in Right and
                    // resolved in Left, and the marker goes on the left splitter.
                    int srcLine = leftRightMapping.Right.IndexOf(difference.Declaration.LocationSpan.StartLine);
                    int dstLine = MappingUtils.FindNearestLine(leftRightMapping.Left, srcLine);

                    leftSplitterRegions.Add(new ColorTextRegion(
                        dstLine,
                        dstLine,
                        mColorConfig.TransparentMultifileMovedColor,
                        borderColor));
                }
            }
        }

        /// <summary>
        /// Decides which contributor pass paints the result region of a moved declaration. Without
        /// a moved-moved conflict, both passes do. While the conflict is unresolved, only the
        /// destination pass does. Once it is resolved, only the side matching the resolution does;
        /// for example, KeepSource lets the source pass paint it and blocks the destination pass.
        /// </summary>
        bool ShouldGenerateResultRegionForMoved(Declaration declaration, bool source)
        {
            if (!IsInMovedMovedConflict(declaration))
                return true;

            // This cannot be null here, because the check above confirmed the cache holds the id.
            Conflict movedMovedConflict = GetMovedMovedConflict(declaration);
            if (!movedMovedConflict.IsResolved())
                return !source;

            return movedMovedConflict.ConflictResolutionOption ==
                (source ? ResolveConflictAction.KeepSource : ResolveConflictAction.KeepDestination);
        }

        /// <summary>
        /// For each conflict, shows a full three-way text merge of the declaration, or a moved
        /// region when one side moved it to another file. Regions are appended directly to the
        /// shared fields, with border regions and result-pane regions. The destination changes, and
        /// in some cases the source changes, are rebased into the result pane.
        /// </summary>
        void GenerateRegionsForModifiedModifiedConflicts(
            VirtualLinesMapping srcBaseMapping,
            VirtualLinesMapping baseDstMapping,
            List<Conflict> conflicts,
            DiffResult srcDifferences,
            DiffResult dstDifferences,
            TextFile srcFile,
            TextFile baseFile,
            TextFile dstFile,
            string srcFileIdentifier,
            string dstFileIdentifier,
            ArgbColor srcTextBoxColor,
            ArgbColor baseTextBoxColor,
            ArgbColor dstTextBoxColor)
        {
            foreach (Conflict conflict in conflicts)
            {
                // Both sides of each conflict must be DiffChanged; any other Difference type
                // throws an InvalidCastException here.
                DiffChanged srcModifiedDifference = (DiffChanged)conflict.SrcDiff;
                DiffChanged dstModifiedDifference = (DiffChanged)conflict.DstDiff;

                // When the source side moved the declaration and it now lies in the source file,
                // only a move region with a base marker is painted, and the text merge is skipped.
                if (srcModifiedDifference.IsMultiFile() &&
                    srcModifiedDifference.Declaration.FileIdentifier == srcFileIdentifier)
                {
                    GenerateMultiFileMovedRegion(
                        srcModifiedDifference,
                        mMergeRegions.Src,
                        srcBaseMapping.Right,
                        srcBaseMapping.Left,
                        mSplitterRegions.SrcBase.Left,
                        mSplitterRegions.SrcBase.Right,
                        conflict.IsResolved(),
                        ColorConfiguration.Value.GetMoveColor(srcTextBoxColor));
                    continue;
                }

                // Same check for the destination side. It is reached only when the source side did
                // not already match.
                if (dstModifiedDifference.IsMultiFile() &&
                    dstModifiedDifference.Declaration.FileIdentifier == dstFileIdentifier)
                {
                    GenerateMultiFileMovedRegion(
                        dstModifiedDifference,
                        mMergeRegions.Dst,
                        baseDstMapping.Right,
                        baseDstMapping.Left,
                        mSplitterRegions.BaseDst.Right,
                        mSplitterRegions.BaseDst.Left,
                        conflict.IsResolved(),
                        ColorConfiguration.Value.GetMoveColor(dstTextBoxColor));

                    continue;
                }

                ThreeWayVirtualLinesMapping mapping;
                // The three-way text merge gives per-pane regions and the mapping, which is
                // registered under the destination declaration's id.
                MergeDrawingInfo drawingInfo = GenerateTextMergeDrawingInfoForModified(
                    srcModifiedDifference,
                    dstModifiedDifference,
                    srcFile,
                    baseFile,
                    dstFile,
                    srcTextBoxColor,
                    baseTextBoxColor,
                    dstTextBoxColor,
                    mColorConfig.GetCombinedColor(),
                    out mapping);

                mDeclarationMappings.AddThreeWayVirtualLinesMapping(
                    conflict.DstDiff.Declaration.Id, mapping);

                // Resolved conflicts have their merge and splitter regions recolored before they
                // are copied into the shared collections.
                if (conflict.IsResolved())
                {
                    ManualSolvedConflictColorRegionsUpdater.UpdateRegions(
                        drawingInfo.MergeRegions, drawingInfo.SplitterRegions);
                }

                mMergeRegions.Src.AddRange(drawingInfo.MergeRegions.Src);
                mMergeRegions.Base.AddRange(drawingInfo.MergeRegions.Base);
                mMergeRegions.Dst.AddRange(drawingInfo.MergeRegions.Dst);

                mInsideLineRegions.Src.AddRange(drawingInfo.InsideLineRegions.Src);
                mInsideLineRegions.Base.AddRange(drawingInfo.InsideLineRegions.Base);
                mInsideLineRegions.Dst.AddRange(drawingInfo.InsideLineRegions.Dst);

                mSplitterRegions.SrcBase.Left.AddRange(drawingInfo.SplitterRegions.SrcBase.Left);
                mSplitterRegions.SrcBase.Right.AddRange(drawingInfo.SplitterRegions.SrcBase.Right);
                mSplitterRegions.BaseDst.Left.AddRange(drawingInfo.SplitterRegions.BaseDst.Left);
                mSplitterRegions.BaseDst.Right.AddRange(drawingInfo.SplitterRegions.BaseDst.Right);

                // The border color comes from the destination declaration's conflict entries and
                // is used for every region this conflict adds below.
                ArgbColor borderColor = GetBorderRegionColor(conflict.DstDiff.Declaration);

                // Moves that are only renames do not count as moved here, so they are drawn with
                // EmptyColor fill and a border only.
                bool isSrcMoved = IsMovedDifferenceWithoutOnlyRenamed(
                    srcDifferences.Moved, srcModifiedDifference.Declaration.Id);
                bool isDstMoved = IsMovedDifferenceWithoutOnlyRenamed(
                    dstDifferences.Moved, dstModifiedDifference.Declaration.Id);

                ColorTextRegion srcRegion = new ColorTextRegion(
                    srcModifiedDifference.Declaration.LocationSpan.StartLine,
                    srcModifiedDifference.Declaration.LocationSpan.EndLine + 1,
                    isSrcMoved ? ColorConfiguration.Value.GetMoveColor(srcTextBoxColor) : mColorConfig.EmptyColor,
                    borderColor);

                // The base span gets the move color if either side moved the declaration. The
                // source and destination spans follow only their own side's flag.
                ColorTextRegion baseRegion = new ColorTextRegion(
                    srcModifiedDifference.BaseDeclaration.LocationSpan.StartLine,
                    srcModifiedDifference.BaseDeclaration.LocationSpan.EndLine + 1,
                    isSrcMoved || isDstMoved ? ColorConfiguration.Value.GetMoveColor(baseTextBoxColor) : mColorConfig.EmptyColor,
                    borderColor);

                ColorTextRegion dstRegion = new ColorTextRegion(
                    dstModifiedDifference.Declaration.LocationSpan.StartLine,
                    dstModifiedDifference.Declaration.LocationSpan.EndLine + 1,
                    isDstMoved ? ColorConfiguration.Value.GetMoveColor(dstTextBoxColor) : mColorConfig.EmptyColor,
                    borderColor);

                mMergeRegions.Src.Add(srcRegion);
                mMergeRegions.Base.Add(baseRegion);
                mMergeRegions.Dst.Add(dstRegion);

                // The source splitter and the base-to-source splitter both follow isSrcMoved; the
                // two destination-side splitters follow isDstMoved.
                ArgbColor splitterColor = isSrcMoved ? mColorConfig.DiffLinesMoveColor : mColorConfig.EmptyColor;
                ArgbColor baseSplitterColor = isSrcMoved ? mColorConfig.DiffLinesMoveColor : mColorConfig.EmptyColor;
                ArgbColor splitterDstColor = isDstMoved ? mColorConfig.DiffLinesMoveColor : mColorConfig.EmptyColor;

                ColorTextRegion splitterSrcRegion = new ColorTextRegion(
                    srcModifiedDifference.Declaration.LocationSpan.StartLine,
                    srcModifiedDifference.Declaration.LocationSpan.EndLine + 1,
                    splitterColor,
                    borderColor);

                ColorTextRegion splitterBaseSrcRegion = new ColorTextRegion(
                    srcModifiedDifference.BaseDeclaration.LocationSpan.StartLine,
                    srcModifiedDifference.BaseDeclaration.LocationSpan.EndLine + 1,
                    baseSplitterColor,
                    borderColor);

                ColorTextRegion splitterBaseDstRegion = new ColorTextRegion(
                    dstModifiedDifference.BaseDeclaration.LocationSpan.StartLine,
                    dstModifiedDifference.BaseDeclaration.LocationSpan.EndLine + 1,
                    splitterDstColor,
                    borderColor);

                ColorTextRegion splitterDstRegion = new ColorTextRegion(
                    dstModifiedDifference.Declaration.LocationSpan.StartLine,
                    dstModifiedDifference.Declaration.LocationSpan.EndLine + 1,
                    splitterDstColor,
                    borderColor);

                // SrcBase takes the source span on its left and the base span on its right;
                // BaseDst takes the base span on its left and the destination span on its right.
                mSplitterRegions.SrcBase.Left.Add(splitterSrcRegion);
                mSplitterRegions.SrcBase.Right.Add(splitterBaseSrcRegion);
                mSplitterRegions.BaseDst.Left.Add(splitterBaseDstRegion);
                mSplitterRegions.BaseDst.Right.Add(splitterDstRegion);

                Declaration resultDeclaration = GetResultDeclaration(conflict.DstDiff);
                if (resultDeclaration == null)
                    continue;

                // An unresolved conflict colors the result span with the destination move color
                // first, then the source move color, otherwise EmptyColor. A resolved one uses the
                // combined color and skips copying the inner changes.
                if (!conflict.IsResolved())
                {
                    mMergeRegions.Result.Add(new ColorTextRegion(
                        resultDeclaration.LocationSpan.StartLine,
                        resultDeclaration.LocationSpan.EndLine + 1,
                        isDstMoved ? ColorConfiguration.Value.GetMoveColor(dstTextBoxColor) :
                            isSrcMoved ? ColorConfiguration.Value.GetMoveColor(srcTextBoxColor) : mColorConfig.EmptyColor,
                        borderColor));
                }
                else
                {
                    mMergeRegions.Result.Add(new ColorTextRegion(
                        resultDeclaration.LocationSpan.StartLine,
                        resultDeclaration.LocationSpan.EndLine + 1,
                        mColorConfig.GetCombinedColor(),
                        borderColor));

                    // there is no need to add the regions of the conflicted declaration in
                    // the resultRegions if the conflict was resolved
                    continue;
                }

                // The destination's inner text regions are rebased onto the result declaration.
                AddChangesFromDestinationInResult(
                    conflict.DstDiff.Declaration,
                    resultDeclaration,
                    drawingInfo.MergeRegions.Dst,
                    drawingInfo.InsideLineRegions.Dst,
                    mMergeRegions.Result,
                    mInsideLineRegions.Result);

                // The source changes are copied only when the destination declaration is not in
                // the modified-modified cache.
                if (IsInModifiedModifiedConflict(conflict.DstDiff.Declaration))
                    continue;

                // The before render can lead to add a modified-modified on inside a modified-modified case
                // when this happend the follow step is going to mix in the result the images and produce wrong result
                if (GetSrcModifiedDifference(conflict.SrcDiff.Declaration) == null)
                    continue;

                AddChangesFromSourceInResult(
                    conflict.SrcDiff.Declaration,
                    resultDeclaration,
                    drawingInfo.MergeRegions.Src,
                    drawingInfo.InsideLineRegions.Src,
                    mMergeRegions.Result,
                    mInsideLineRegions.Result);
            }
        }

        /// <summary>
        /// Paints a declaration that one side moved from another file: its span on the contributor
        /// pane in the move color, the full span on the contributor-facing splitter, and a
        /// zero-height marker on the base-facing splitter. The result region uses the move color,
        /// or the combined color once the conflict is resolved.
        /// </summary>
        void GenerateMultiFileMovedRegion(
            Difference diff,
            List<ColorTextRegion> mergeRegions,
            List<int> diffMapping,
            List<int> leftMapping,
            List<ColorTextRegion> leftSplitterRegions,
            List<ColorTextRegion> rightSplitterRegions,
            bool conflictIsResolved,
            ArgbColor movedColor)
        {
            ArgbColor borderColor = GetBorderRegionColor(diff.Declaration);

            ColorTextRegion movedDeclarationRegion = new ColorTextRegion(
                diff.Declaration.LocationSpan.StartLine,
                diff.Declaration.LocationSpan.EndLine + 1,
                movedColor,
                borderColor);

            mergeRegions.Add(movedDeclarationRegion);

            // diffMapping is the contributor side of the base mapping and leftMapping is the base
            // side, so the marker lands on the nearest base line.
            int lineInBase = diffMapping.IndexOf(diff.Declaration.LocationSpan.StartLine);
            int movedLine = MappingUtils.FindNearestLine(leftMapping, lineInBase);

            ColorTextRegion blockMovedLeftRegion = new ColorTextRegion(
                movedLine,
                movedLine,
                mColorConfig.TransparentMultifileMovedColor,
                borderColor);

            ColorTextRegion blockMovedRightRegion = new ColorTextRegion(
                diff.Declaration.LocationSpan.StartLine,
                diff.Declaration.LocationSpan.EndLine + 1,
                mColorConfig.TransparentMultifileMovedColor,
                borderColor);

            // The callers pass the splitter lists in an order where leftSplitterRegions always
            // faces the contributor, so the full span goes there and the marker to the base side.
            leftSplitterRegions.Add(blockMovedRightRegion);
            rightSplitterRegions.Add(blockMovedLeftRegion);

            Declaration resultDeclaration = GetResultDeclaration(diff);
            if (resultDeclaration == null)
                return;

            if (!conflictIsResolved)
            {
                mMergeRegions.Result.Add(new ColorTextRegion(
                    resultDeclaration.LocationSpan.StartLine,
                    resultDeclaration.LocationSpan.EndLine + 1,
                    movedColor,
                    borderColor));
            }
            else
            {
                mMergeRegions.Result.Add(new ColorTextRegion(
                    resultDeclaration.LocationSpan.StartLine,
                    resultDeclaration.LocationSpan.EndLine + 1,
                    mColorConfig.GetCombinedColor(),
                    borderColor));
            }
        }

        /// <summary>
        /// Checks whether the declaration id is among the moves once rename-only moves are removed.
        /// </summary>
        static bool IsMovedDifferenceWithoutOnlyRenamed(List<DiffMoved> moved, long declarationId)
        {
            return SemanticDiffCalculatorHelper.ContainsDifferenceForDeclaration(
                SemanticDiffCalculatorHelper.GetMovedWithoutOnlyRenamed(moved), declarationId);
        }

        /// <summary>
        /// Builds the text conflicts and the mapping through
        /// GenerateMergeVirtualLinesMappingFromBoth, then renders the merge. The result file passed
        /// is a new empty TextFile with the destination's encoding, so the result pane is not read
        /// from disk here.
        /// </summary>
        static MergeDrawingInfo GenerateTextMergeDrawingInfoForModified(
            DiffChanged srcDifference,
            DiffChanged dstDifference,
            TextFile srcFile,
            TextFile baseFile,
            TextFile dstFile,
            ArgbColor srcTextBoxColor,
            ArgbColor baseTextBoxColor,
            ArgbColor dstTextBoxColor,
            ArgbColor combinedColor,
            out ThreeWayVirtualLinesMapping mapping)
        {
            ConflictCollection textConflicts;

            mapping = GenerateMergeVirtualLinesMappingFromBoth(
                srcDifference, dstDifference, srcFile, baseFile, dstFile, out textConflicts);

            return GraphicMergeCalculator.GenerateMergeInfo(
                textConflicts,
                srcDifference.Declaration.LocationSpan.StartLine,
                srcDifference.BaseDeclaration.LocationSpan.StartLine,
                dstDifference.Declaration.LocationSpan.StartLine,
                srcFile,
                baseFile,
                dstFile,
                new TextFile(dstFile.Encoding),
                srcTextBoxColor,
                baseTextBoxColor,
                dstTextBoxColor,
                combinedColor);
        }

        /// <summary>
        /// Block-list counterpart of the region generators: containers are diffed as opening plus
        /// closing text, other declarations over their whole span.
        /// </summary>
        static List<DifferencesBlock> GenerateTextBlockDiffsForModified(
            DiffChanged difference, TextFile leftFile, TextFile rightFile)
        {
            return ContainerDeclaration.IsContainer(difference.Declaration) ?
                GenerateTextBlockDiffsForContainerModified(difference, leftFile, rightFile) :
                GenerateTextBlockDiffsForSingleModified(difference, leftFile, rightFile);
        }

        static List<DifferencesBlock> GenerateTextBlockDiffsForContainerModified(
            DiffChanged difference, TextFile leftFile, TextFile rightFile)
        {
            ContainerDeclaration containerBase = (ContainerDeclaration)difference.BaseDeclaration;
            ContainerDeclaration containerDst = (ContainerDeclaration)difference.Declaration;

            List<DifferencesBlock> blockDifferences = TextBlockDiffsCalculator.GenerateTextBlockDiffs(
                leftFile.Encoding,
                rightFile.Encoding,
                mComparisonMethod,
                containerBase.Text,
                containerBase.LocationSpan.StartLine,
                containerDst.Text,
                containerDst.LocationSpan.StartLine);

            // The closing-part blocks are appended after the opening-part blocks, anchored at
            // GetEndStartLine on each side.
            blockDifferences.AddRange(
                TextBlockDiffsCalculator.GenerateTextBlockDiffs(
                    leftFile.Encoding,
                    rightFile.Encoding,
                    mComparisonMethod,
                    containerBase.EndText,
                    containerBase.GetEndStartLine(),
                    containerDst.EndText,
                    containerDst.GetEndStartLine()));

            return blockDifferences;
        }

        static List<DifferencesBlock> GenerateTextBlockDiffsForSingleModified(
            DiffChanged difference, TextFile leftFile, TextFile rightFile)
        {
            // Each side's declaration text runs from StartLine up to one past EndLine; the start
            // lines keep the blocks in file coordinates.
            string leftContentToMerge = leftFile.GetContent(
                difference.BaseDeclaration.LocationSpan.StartLine,
                difference.BaseDeclaration.LocationSpan.EndLine + 1);
            int baseDeclarationLine = difference.BaseDeclaration.LocationSpan.StartLine;

            string rightContentToMerge = rightFile.GetContent(
                difference.Declaration.LocationSpan.StartLine,
                difference.Declaration.LocationSpan.EndLine + 1);
            int declarationLine = difference.Declaration.LocationSpan.StartLine;

            return TextBlockDiffsCalculator.GenerateTextBlockDiffs(
                leftFile.Encoding,
                rightFile.Encoding,
                mComparisonMethod,
                leftContentToMerge,
                baseDeclarationLine,
                rightContentToMerge,
                declarationLine);
        }

        /// <summary>
        /// Whole-file three-way mapping: diffs base against source and base against destination,
        /// merges the block lists into text conflicts and maps them over the base file's element
        /// count. These diffs are called without the static comparison method argument.
        /// </summary>
        public static ThreeWayVirtualLinesMapping GenerateMergeVirtualLinesMapping(
            TextFile srcFile, TextFile baseFile, TextFile dstFile)
        {
            DiffCollection srcCollection = FileDiff.CalculateTextDifferences(baseFile, srcFile);
            DiffCollection dstCollection = FileDiff.CalculateTextDifferences(baseFile, dstFile);

            // A null block list, for example when there is nothing to compare, becomes an empty
            // list, so the merge always gets two lists.
            List<DifferencesBlock> srcDifferences = FileDiff.GenerateDifferencesBlock(srcCollection) ?? new List<DifferencesBlock>();
            List<DifferencesBlock> dstDifferences = FileDiff.GenerateDifferencesBlock(dstCollection) ?? new List<DifferencesBlock>();

            ConflictCollection textConflicts = FileMerge.GenerateConflictsFromBoth(
                    srcDifferences, dstDifferences, /*inverseFileMerge=*/ false);

            return ThreeWayMappingCalculator.CalculateMapping(textConflicts, baseFile.NumElements);
        }

        /// <summary>
        /// Runs a full two-way diff and rendering but keeps only its OriginalMapping. The colors
        /// passed are only what GenerateDrawingInfo needs, and the regions it builds are discarded.
        /// </summary>
        static VirtualLinesMapping GenerateVirtualLinesMapping(TextFile leftFile, TextFile rightFile, ColorConfiguration colorConfig)
        {
            DiffCollection collection = FileDiff.CalculateTextDifferences(
                leftFile, rightFile, mComparisonMethod);

            List<DifferencesBlock> differences = FileDiff.GenerateDifferencesBlock(collection);
            return TextDiffInfoCalculator.GenerateDrawingInfo(
                differences, leftFile, rightFile, colorConfig.SourceColor, colorConfig.DestinationColor).OriginalMapping;
        }

        /// <summary>
        /// Reads the file by name with its recorded encoding and the shared comparison method.
        /// </summary>
        static TextFile CreateFile(SemanticMergeFileInfo info)
        {
            return new TextFile(info.FileName, mComparisonMethod, info.Encoding);
        }

        static string GetText(TextFile textFile)
        {
            if (textFile == null)
                return string.Empty;
            return textFile.GetContent(0, textFile.NumElements);
        }

        /// <summary>
        /// Returns MergeManualConflictColor if any conflict on the declaration is unresolved, and
        /// MergeManualSolvedConflictColor if all are resolved. The fallback is returned when the
        /// declaration has no entry; with a null fallback this is what marks a declaration as not
        /// in conflict for the border helpers.
        /// </summary>
        ArgbColor GetColor(Declaration declaration, ArgbColor notInConflictColor)
        {
            List<Conflict> conflicts;
            if (!mConflictsCache.TryGetValue(declaration.Id, out conflicts))
                return notInConflictColor;

            foreach (Conflict conflict in conflicts)
            {
                if (!conflict.IsResolved())
                    return mColorConfig.MergeManualConflictColor;
            }
            return mColorConfig.MergeManualSolvedConflictColor;
        }

        ArgbColor GetSplitterRegionColor(Declaration declaration)
        {
            return GetColor(declaration, mColorConfig.MergeAutomaticConflictColor);
        }

        ArgbColor GetBorderRegionColor(Declaration declaration)
        {
            return GetColor(declaration, null);
        }

        /// <summary>
        /// Returns null for a difference discarded as identical on both sides when it has no
        /// conflict, or when the result tree has no node with the declaration id. Callers skip
        /// their result-pane regions on null.
        /// </summary>
        Declaration GetResultDeclaration(Difference diff)
        {
            if (IsSameDifferenceInBothContributors(diff))
                return null;

            TreeNode treeNode = mResultTreeNodeFinder.GetNode(diff.Declaration.Id);
            if (treeNode == null)
                return null;

            return treeNode.Declaration;
        }

        /// <summary>
        /// Returns null when the source side did not modify the declaration id;
        /// GenerateMergeVirtualLinesMapping and the conflict pass rely on that null.
        /// </summary>
        DiffChanged GetSrcModifiedDifference(Declaration declaration)
        {
            DiffChanged difference;
            if (!mSrcModifiedDifferencesCache.TryGetValue(declaration.Id, out difference))
                return null;
            return difference;
        }

        DiffChanged GetDstModifiedDifference(Declaration declaration)
        {
            DiffChanged difference;
            if (!mDstModifiedDifferencesCache.TryGetValue(declaration.Id, out difference))
                return null;
            return difference;
        }

        /// <summary>
        /// Only the first conflict stored for the id is returned, or null when the id has no entry.
        /// </summary>
        Conflict GetMovedMovedConflict(Declaration declaration)
        {
            List<Conflict> conflicts;
            if (!mMovedMovedConflictsCache.TryGetValue(declaration.Id, out conflicts))
                return null;
            return conflicts[0];
        }

        /// <summary>
        /// A declaration counts as deleted on a side when that side's tree has no node with its id.
        /// </summary>
        bool IsSrcDeletedDifference(Declaration declaration)
        {
            return mSrcTreeNodeFinder.GetNode(declaration.Id) == null;
        }

        bool IsDstDeletedDifference(Declaration declaration)
        {
            return mDstTreeNodeFinder.GetNode(declaration.Id) == null;
        }

        bool IsInRenamedRenamedConflict(Declaration declaration)
        {
            return mRenamedRenamedConflictsCache.ContainsKey(declaration.Id);
        }

        bool IsInModifiedModifiedConflict(Declaration declaration)
        {
            return mModifiedModifiedConflictsCache.ContainsKey(declaration.Id);
        }

        bool IsInMovedMovedConflict(Declaration declaration)
        {
            return mMovedMovedConflictsCache.ContainsKey(declaration.Id);
        }

        /// <summary>
        /// True when any of the declaration's conflicts reports that it affects different
        /// declarations. Declarations with no conflict entry are false.
        /// </summary>
        bool IsInvolvedInAConflictThatAffectsToDifferentDeclarations(Declaration declaration)
        {
            List<Conflict> conflicts;
            if (!mConflictsCache.TryGetValue(declaration.Id, out conflicts))
                return false;
            foreach (Conflict conflict in conflicts)
            {
                if (conflict.AffectsToDifferentDeclarations())
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A declaration with any conflict entry never counts as the same change on both sides.
        /// Otherwise the answer is whether the discarded source operations contain this difference,
        /// which List.Contains decides with Equals.
        /// </summary>
        bool IsSameDifferenceInBothContributors(Difference diff)
        {
            List<Conflict> conflicts;
            if (mConflictsCache.TryGetValue(diff.Declaration.Id, out conflicts))
                return false;

            return mSrcOperationsDiscarded.Contains(diff);
        }

        /// <summary>
        /// One comparison method shared by every instance and used for file loading and for all
        /// text diffs.
        /// </summary>
        static ComparisonMethodTypes mComparisonMethod = ComparisonMethodTypes.RecognizeAll;

        /// <summary>
        /// Modified differences indexed by declaration id, one dictionary per side, rebuilt on each
        /// calculation.
        /// </summary>
        readonly Dictionary<long, DiffChanged> mSrcModifiedDifferencesCache;
        readonly Dictionary<long, DiffChanged> mDstModifiedDifferencesCache;
        /// <summary>
        /// Conflict lists indexed by declaration id: all conflicts, then the renamed-renamed,
        /// modified-modified and moved-moved subsets used by the skip and ownership checks.
        /// </summary>
        readonly Dictionary<long, List<Conflict>> mConflictsCache;
        readonly Dictionary<long, List<Conflict>> mRenamedRenamedConflictsCache;
        readonly Dictionary<long, List<Conflict>> mModifiedModifiedConflictsCache;
        readonly Dictionary<long, List<Conflict>> mMovedMovedConflictsCache;

        /// <summary>
        /// Output collections, replaced at the start of each calculation, filled by the passes and
        /// then handed to DrawingInfo.
        /// </summary>
        DeclarationThreeWayVirtualLinesMappings mDeclarationMappings;
        MergeRegions mMergeRegions;
        MergeInsideLineRegions mInsideLineRegions;
        SplitterRegions mSplitterRegions;

        /// <summary>
        /// Source differences that the merge discarded; GetResultDeclaration treats them as
        /// identical on both sides unless they are in conflict.
        /// </summary>
        List<Difference> mSrcOperationsDiscarded;

        /// <summary>
        /// Id lookups into the source, destination and result trees of the current calculation.
        /// </summary>
        TreeNodeFinder mSrcTreeNodeFinder;
        TreeNodeFinder mDstTreeNodeFinder;
        TreeNodeFinder mResultTreeNodeFinder;

        /// <summary>
        /// Set by SetContributors and read by the text properties and by every pass.
        /// </summary>
        TextFile mSrcFile;
        TextFile mBaseFile;
        TextFile mDstFile;

        readonly ColorConfiguration mColorConfig;

        /// <summary>
        /// Shared logger used by the static result-copy helpers for the duplicate inside-line
        /// warning.
        /// </summary>
        static ILog mLog = LogManager.GetLogger("DrawingInfoCalculator");
    }
}
