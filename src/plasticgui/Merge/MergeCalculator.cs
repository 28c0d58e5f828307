/*
 * Loads the source, base and destination texts, finds their conflicts and builds a
 * MergeDrawingInfo around a fresh result TextFile. The public CalculateMerge takes files and
 * conflicts from a given MergeInfo, or reads the files named in the MergeToolInfo and computes the
 * conflicts by diffing base against each side. The Calculate...Changed methods update one setting
 * and rerun the private CalculateMerge, which recomputes conflicts from the files already loaded.
 * The file fields stay null until a merge has loaded them, so the text getters and change handlers
 * need CalculateMerge(MergeInfo) to run first.
 */
using System.Collections.Generic;
using System.Text;

using Codice.CM.Client.Differences;
using Codice.CM.Client.Differences.Graphic;

using MergeToolInfo = Codice.CM.Client.Differences.Merge.MergeToolInfo;
using Codice.CM.Client.Differences.Merge;
using XDiffGui.Options;

namespace MergetoolGui.Merge
{
    public class MergeCalculator
    {
        public TextFile SrcFile
        {
            get { return mSrcFile; }
        }

        public TextFile BaseFile
        {
            get { return mBaseFile; }
        }

        public TextFile DstFile
        {
            get { return mDstFile; }
        }

        public string SrcText
        {
            get { return GetText(mSrcFile); }
        }

        public string BaseText
        {
            get { return GetText(mBaseFile); }
        }

        public string DstText
        {
            get { return GetText(mDstFile); }
        }

        /// <summary>
        /// mResultFile is replaced with a new TextFile on every drawing calculation, so this reads
        /// the latest result file.
        /// </summary>
        public string ResultText
        {
            get { return GetText(mResultFile); }
        }

        public Encoding ResultEncoding
        {
            get { return mResultEncoding; }
        }

        public ConflictCollection FileConflicts
        {
            get { return mFileConflicts; }
        }

        public MergeDrawingInfo MergeDrawingInfo
        {
            get { return mMergeDrawingInfo; }
        }

        /// <summary>
        /// Copies the comparison method, split flag and resolution type out of toolInfo, and later
        /// setting changes update these copies. Encoding changes, however, are written back into
        /// toolInfo's Left, Right or Base entry. No file is read here.
        /// </summary>
        public MergeCalculator(
            MergeToolInfo toolInfo,
            ColorConfiguration colorConfig)
        {
            mMergeToolInfo = toolInfo;
            mColorConfig = colorConfig;

            mComparisonMethod = toolInfo.ComparisonMethod;
            mbSplitConflictBlock = toolInfo.bSplitConflictBlock;
            mMergeResolutionType = toolInfo.MergeResolutionType;

            // mResultFile is still null at this point, so only the encoding is stored;
            // CalculateMergeDrawingInfo applies it when it creates the result file.
            SetResultEncoding(toolInfo.ResultEncoding);

            mFileReader = new FileReader();
        }

        public void CalculateMerge(MergeInfo mergeInfo)
        {
            LoadFiles(mergeInfo);

            // Conflicts supplied in a MergeInfo are used as given; otherwise they are computed
            // from the read files with the stored resolution type and split flag.
            mFileConflicts = mergeInfo != null ?
                mergeInfo.Conflicts :
                CalculateConflicts(
                    mSrcFile, mBaseFile, mDstFile,
                    mMergeResolutionType, mbSplitConflictBlock);

            CalculateMergeDrawingInfo();
        }

        /// <summary>
        /// Sets the method on the three loaded files without rereading them, then recomputes
        /// conflicts and drawing info.
        /// </summary>
        public void CalculateComparisonMethodChanged(
            ComparisonMethodTypes comparisonMethod)
        {
            mComparisonMethod = comparisonMethod;

            mSrcFile.ComparisonMethod = comparisonMethod;
            mDstFile.ComparisonMethod = comparisonMethod;
            mBaseFile.ComparisonMethod = comparisonMethod;

            CalculateMerge();
        }

        /// <summary>
        /// Returns true when an input file was reread with the new encoding and the merge was
        /// recomputed. For any other contributor it changes only the result encoding and returns
        /// false, leaving conflicts and drawing info untouched.
        /// </summary>
        public bool CalculateEncodingChanged(
            TextBoxContributor contributor, Encoding encoding)
        {
            if (contributor == TextBoxContributor.Left)
            {
                mMergeToolInfo.Left.Encoding = encoding;
                mSrcFile = mFileReader.ReadFile(
                    mMergeToolInfo.Left.FileName, mMergeToolInfo.Left.Encoding,
                    mComparisonMethod);
            }
            else if (contributor == TextBoxContributor.Right)
            {
                mMergeToolInfo.Right.Encoding = encoding;
                mDstFile = mFileReader.ReadFile(
                    mMergeToolInfo.Right.FileName, mMergeToolInfo.Right.Encoding,
                    mComparisonMethod);
            }
            else if (contributor == TextBoxContributor.Base)
            {
                mMergeToolInfo.Base.Encoding = encoding;
                mBaseFile = mFileReader.ReadFile(
                    mMergeToolInfo.Base.FileName, mMergeToolInfo.Base.Encoding,
                    mComparisonMethod);
            }
            else
            {
                // Also updates the existing result file's encoding once one has been created.
                SetResultEncoding(encoding);
                return false;
            }

            CalculateMerge();

            return true;
        }

        public void CalculateSplitConflictBlocksChanged(bool splitConflictBlocks)
        {
            mbSplitConflictBlock = splitConflictBlocks;

            CalculateMerge();
        }

        /// <summary>
        /// Rebuilds only the drawing info from the current conflicts, reusing mResultFile instead
        /// of creating a new one. It takes its colors from mColorConfig, while
        /// CalculateMergeDrawingInfo uses ColorConfiguration.Value.
        /// </summary>
        public void CalculateColorsConfigurationChanged()
        {
            mMergeDrawingInfo = GraphicMergeCalculator.GenerateMergeInfo(
                mFileConflicts,
                mSrcFile,
                mBaseFile,
                mDstFile,
                mResultFile,
                mColorConfig.SourceColor,
                mColorConfig.BaseColor,
                mColorConfig.DestinationColor,
                mColorConfig.GetCombinedColor());
        }

        /// <summary>
        /// Ignores any MergeInfo given earlier, so after a setting change, conflicts that came with
        /// a MergeInfo are replaced by freshly computed ones.
        /// </summary>
        void CalculateMerge()
        {
            mFileConflicts = CalculateConflicts(
                mSrcFile, mBaseFile, mDstFile,
                mMergeResolutionType, mbSplitConflictBlock);

            CalculateMergeDrawingInfo();
        }

        /// <summary>
        /// Diffs base to source and base to destination, groups each diff into difference blocks,
        /// and lets FileMerge combine the two block lists into conflicts.
        /// </summary>
        public static ConflictCollection CalculateConflicts(
            TextFile srcFile, TextFile baseFile, TextFile dstFile,
            MergeResolutionType mergeResolutionType, bool bSplitConflictBlock)
        {

            DiffCollection diffSBfile =
                FileDiff.CalculateTextDifferences(baseFile, srcFile);
            DiffCollection diffBDfile =
                FileDiff.CalculateTextDifferences(baseFile, dstFile);

            List<DifferencesBlock> diffsSBFile =
                FileDiff.GenerateDifferencesBlock(diffSBfile);
            List<DifferencesBlock> diffsBDFile =
                FileDiff.GenerateDifferencesBlock(diffBDfile);

            ConflictCollection fileConflicts = FileMerge.GenerateFileMerge(
                diffsSBFile,
                diffsBDFile,
                mergeResolutionType,
                bSplitConflictBlock);

            return fileConflicts;
        }

        void CalculateMergeDrawingInfo()
        {
            // A new result file is created each time with the current result encoding, so content
            // from an earlier calculation is dropped.
            mResultFile = new TextFile(mResultEncoding);

            mMergeDrawingInfo = GraphicMergeCalculator.GenerateMergeInfo(
                mFileConflicts,
                mSrcFile,
                mBaseFile,
                mDstFile,
                mResultFile,
                ColorConfiguration.Value.SourceColor,
                ColorConfiguration.Value.BaseColor,
                ColorConfiguration.Value.DestinationColor,
                ColorConfiguration.Value.GetCombinedColor());
        }

        /// <summary>
        /// A MergeInfo supplies all three files directly. Otherwise the Left file becomes the
        /// source, Right becomes the destination and Base is read last, all with the stored
        /// comparison method.
        /// </summary>
        void LoadFiles(MergeInfo mergeInfo)
        {
            if (mergeInfo != null)
            {
                mSrcFile = mergeInfo.SrcFile;
                mBaseFile = mergeInfo.BaseFile;
                mDstFile = mergeInfo.DstFile;

                return;
            }

            if (mFileReader == null)
                return;

            mSrcFile = mFileReader.ReadFile(
                mMergeToolInfo.Left.FileName, mMergeToolInfo.Left.Encoding,
                mComparisonMethod);

            mDstFile = mFileReader.ReadFile(
                mMergeToolInfo.Right.FileName, mMergeToolInfo.Right.Encoding,
                mComparisonMethod);

            mBaseFile = mFileReader.ReadFile(
                mMergeToolInfo.Base.FileName, mMergeToolInfo.Base.Encoding,
                mComparisonMethod);
        }

        string GetText(TextFile textFile)
        {
            // Returns the whole text, taking NumElements elements from element 0.
            return textFile.GetContent(0, textFile.NumElements);
        }

        void SetResultEncoding(Encoding encoding)
        {
            mResultEncoding = encoding;

            if (mResultFile == null)
                return;

            mResultFile.Encoding = encoding;
        }

        FileReader mFileReader;

        MergeToolInfo mMergeToolInfo;

        TextFile mSrcFile;
        TextFile mBaseFile;
        TextFile mDstFile;
        TextFile mResultFile;

        Encoding mResultEncoding;

        ConflictCollection mFileConflicts;

        MergeDrawingInfo mMergeDrawingInfo;

        ComparisonMethodTypes mComparisonMethod =
            default(ComparisonMethodTypes);
        MergeResolutionType mMergeResolutionType =
            default(MergeResolutionType);
        bool mbSplitConflictBlock = false;

        ColorConfiguration mColorConfig;
    }
}
