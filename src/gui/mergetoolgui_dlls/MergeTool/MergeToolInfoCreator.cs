/*
 * Turns merge tool command line arguments into a MergeToolInfo. Arguments are parsed into a
 * StringDictionary. Source and destination are read first, then optional fields shared by every
 * mode. Only when a base file is present does the code go on to read the automatic, result,
 * silent, split, resolution type and result encoding options. Each option has a short and a long
 * key, and ReadArgument returns the first one present. Any invalid value makes the build return
 * null, usually after a warning dialog. CalculateEncodings is a separate step that redetects
 * encodings from the files themselves.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Text;

using Codice.Client.Common;
using Codice.CM.Client.Differences;
using static Codice.Client.Common.GuiMessage;
using Codice.CM.Client.Differences.Merge;
using Codice.CM.Client.Differences.Graphic;

using Codice.LogWrapper;
using Codice.Utils;

namespace MergetoolGui.Merge
{
    public class MergeToolInfoCreator
    {
        ///////////////////////////////////////////////////////////////
        //  arguments key's definition
        ///////////////////////////////////////////////////////////////

        //files
        const string SRC_FILE_SHORT = "-s";
        /// <summary>
        /// The short keys are checked alongside the long keys defined below. Each pair names the
        /// same option.
        /// </summary>
        const string DST_FILE_SHORT = "-d";
        const string BASE_FILE_SHORT = "-b";
        const string RESULT_FILE_SHORT = "-r";

        const string SRC_NAME_SHORT = "-sn";
        const string DST_NAME_SHORT = "-dn";
        const string BASE_NAME_SHORT = "-bn";

        const string AUTOMATIC_SHORT = "-a";

        const string COMPARISON_METHOD_SHORT = "-i";
        const string ENCODING_SHORT = "-e";

        const string MERGETYPE_SHORT = "-m";
        const string FILE_TYPE_SHORT = "-t";
        const string SPLIT_CONFLICT_SHORT = "-sp";
        const string AUTOSAVE_SHORT = "-as";
        const string RESULT_ENCODING_SHORT = "-re";

        // SymblicNames
        const string SRC_FILE = "--source";
        const string DST_FILE = "--destination";
        const string BASE_FILE = "--base";

        const string RESULT_FILE = "--result";

        const string SRC_NAME = "--srcsymbolicname";
        const string DST_NAME = "--dstsymbolicname";
        const string BASE_NAME = "--basesymbolicname";

        const string PROGRESS_NAME = "--progress";

        const string EXTRA_INFO_FILE = "--extrainfofile";

        //mergetype
        const string MERGETYPE = "--mergeresolutiontype";
        const string AUTOMATIC = "--automatic";

        const string SILENT = "--silent";

        const string TEXT_MODE_ONLY_DIFF = "--textonly";

        const string COMPARISON_METHOD = "--ignore";

        const string ENCODING = "--defaultencoding";
        /// <summary>
        /// ObtainEncoding accepts this as a third key, read only when neither -e nor
        /// --defaultencoding is given.
        /// </summary>
        const string OLD_ENCODING = "--filesencoding";

        const string FILE_TYPE = "--filestype";
        const string SPLIT_CONFLICT = "--split";

        /// <summary>
        /// The accepted --filestype values. They are matched exactly, and "text" is stored as the
        /// syntax type "None".
        /// </summary>
        const string FILE_TYPE_NONE = "text";
        const string FILE_TYPE_CSHARP = "text/csharp";
        const string FILE_TYPE_XML = "text/XML";

        /// <summary>
        /// Merge type values are compared after ToLower, so "ONLYSRC" and "onlysrc" are both
        /// accepted.
        /// </summary>
        const string MERGE_TYPE_ONLY_ONE = "onlyone";
        const string MERGE_TYPE_ONLY_SRC = "onlysrc";
        const string MERGE_TYPE_ONLY_DST = "onlydst";
        const string MERGE_TYPE_TRY = "try";
        const string MERGE_TYPE_FORCE = "forced";

        const string CONFLICTS_REPORT_FILE = "--conflictsreportfile";
        const string CONFLICTS_REPORT_FILE_SHORT = "-crf";

        const string AUTOSAVE = "--autosave";

        const string RESULT_ENCODING = "--resultencoding";

        const string DELETE_LEFT_FILE = "--deleteleftfile";

        const string DELETE_RIGHT_FILE = "--deleterightfile";

        const string MERGE_INFO_OUTPUT = "--mergeinfooutput";
        /// <summary>
        /// Parsing starts at index 0, so every element of args is treated as an argument.
        /// </summary>
        public static MergeToolInfo BuildMergeToolInfo(
            string[] args, bool validateArgs)
        {
            StringDictionary parsedArgs = CommandLineArguments.ParseCommands(
                args, 0);

            MergeToolInfo info = GetMergeToolInfo(
                parsedArgs, validateArgs);

            return info;
        }

        /// <summary>
        /// validateArgs only controls the warnings for a missing source, a missing destination and
        /// the automatic and silent checks. Invalid encoding, file type, comparison method or
        /// resolution type values still show a warning, and every failure returns null.
        /// </summary>
        public static MergeToolInfo GetMergeToolInfo(
            StringDictionary cla, bool validateArgs = true)
        {
            // The default encoding is read before anything else because each contributor's
            // encoding falls back to it. An invalid value stops the build before any contributor
            // is read.
            Encoding defaultEncoding;
            if(!ObtainEncoding(cla, out defaultEncoding))
                return null;

            MergeToolInfo info = new MergeToolInfo();

            info.Left = GetContributorInfo(
                cla,
                defaultEncoding,
                SRC_NAME_SHORT,
                SRC_NAME, SRC_FILE_SHORT, SRC_FILE);

            if (info.Left == null)
            {
                if (validateArgs)
                    ShowArgumentsError(MergetoolLocalization.GetString(
                        MergetoolLocalization.Name.SrcArgumentsError));

                return null;
            }

            info.Right = GetContributorInfo(
                cla,
                defaultEncoding,
                DST_NAME_SHORT,
                DST_NAME, DST_FILE_SHORT, DST_FILE);

            if (info.Right == null)
            {
                if (validateArgs)
                    ShowArgumentsError(MergetoolLocalization.GetString(
                        MergetoolLocalization.Name.DstArgumentsError));

                return null;
            }

            info.Base = GetContributorInfo(
                cla,
                defaultEncoding,
                BASE_NAME_SHORT,
                BASE_NAME, BASE_FILE_SHORT, BASE_FILE);

            // A base file switches on three-way merging. Without one, the method returns after the
            // shared fields, and every option that follows keeps its default.
            bool bAutomatic = info.Base != null;

            info.Progress = ObtainProgress(cla);
            info.ExtraInfo = ObtainExtraInfo(cla);
            info.DeleteLeftFile = ObtainDeleteLeft(cla, DELETE_LEFT_FILE);
            info.DeleteRightFile = ObtainDeleteRight(cla, DELETE_RIGHT_FILE);

            if (!ObtainFileType(cla, info))
                return null;

            if(!ObtainComparisonMethod(cla, info))
                return null;

            info.ConflictsReportFile = ReadArgument(cla,
                new string[] {
                    CONFLICTS_REPORT_FILE, CONFLICTS_REPORT_FILE_SHORT });

            // Only the presence of --textonly matters. Its value is ignored because
            // StringDictionary returns null for a missing key.
            info.IsTextModeOnlyDiff = cla[TEXT_MODE_ONLY_DIFF] != null;

            if (!bAutomatic)
                return info;

            info.AutoSave = ExistsArgument(cla, AUTOSAVE_SHORT, AUTOSAVE);

            info.Automatic = ExistsArgument(cla, AUTOMATIC_SHORT, AUTOMATIC);

            info.ResultFile = ReadArgument(cla, RESULT_FILE_SHORT, RESULT_FILE);

            // Automatic mode needs a result file to write to, so -a without -r or --result is
            // rejected.
            if(info.Automatic && string.IsNullOrEmpty(info.ResultFile))
            {
                if (validateArgs)
                    ShowArgumentsError(MergetoolLocalization.GetString(
                        MergetoolLocalization.Name.DestinationSelectedError));

                return null;
            }

            info.SilentMode = cla[SILENT] != null;

            // Silent mode is allowed only together with automatic mode, since there would
            // otherwise be no window for user input.
            if (info.SilentMode && !info.Automatic)
            {
                if (validateArgs)
                    ShowArgumentsError(MergetoolLocalization.GetString(
                        MergetoolLocalization.Name.SilentModeWithoutAutomaticMode));

                return null;
            }

            string splitStr = ReadArgument(cla, SPLIT_CONFLICT_SHORT, SPLIT_CONFLICT);
            // A missing value turns splitting off. Any value except "false", in any case, turns it
            // on, so "FALSE" disables splitting and "yes" enables it.
            info.bSplitConflictBlock = splitStr != null && splitStr.ToLower() != "false";

            if (!ObtainMergeResolutionType(cla, info))
                return null;

            if (!ObtainResultEncoding(cla, defaultEncoding, info))
                return null;

            info.MergeInfoOutput = ReadArgument(cla, MERGE_INFO_OUTPUT);

            return info;
        }

        /// <summary>
        /// Replaces the encodings set during parsing with ones EncodingManager detects from each
        /// file. The result encoding is recalculated only when a base file name exists. For a
        /// two-way diff it keeps its earlier value.
        /// </summary>
        public static void CalculateEncodings(MergeToolInfo info)
        {
            info.Left.Encoding = EncodingManager.GetEncoding(info.Left.FileName);
            info.Right.Encoding = EncodingManager.GetEncoding(info.Right.FileName);

            if(info.Base == null || string.IsNullOrEmpty(info.Base.FileName))
                return;

            info.Base.Encoding = EncodingManager.GetEncoding(info.Base.FileName);

            info.ResultEncoding = MergeEncodingCalculator.CalculateResultEncoding(
                info.Base.Encoding, info.Left.Encoding, info.Right.Encoding);
        }

        /// <summary>
        /// Returns null when the file key is absent or empty, and callers treat that as a missing
        /// contributor. The symbolic name can be null.
        /// </summary>
        static MergeFileInfo GetContributorInfo(
            StringDictionary cla, Encoding defaultEncoding,
            string nameKey, string shortNameKey, string fileKey, string shortFileKey)
        {
            MergeFileInfo fileInfo = new MergeFileInfo();
            string fileName = ReadArgument(cla, shortFileKey, fileKey);

            if (string.IsNullOrEmpty(fileName))
                return null;

            fileInfo.SymbolicName = ReadArgument(cla, shortNameKey, nameKey);
            fileInfo.FileName = fileName;

            fileInfo.Encoding = MergeEncodingCalculator.GetContributorEncoding(
                fileName, defaultEncoding);

            return fileInfo;
        }

        /// <summary>
        /// An encoding the user gives explicitly wins. Otherwise the result encoding is calculated
        /// from the base, left and right encodings, then falls back to the default encoding, which
        /// may itself be null. info.Base is dereferenced here, which holds because this runs only
        /// on the three-way path.
        /// </summary>
        static bool ObtainResultEncoding(
            StringDictionary cla,
            Encoding defaultEncoding,
            MergeToolInfo info)
        {
            string encodingStr = ReadArgument(cla, RESULT_ENCODING_SHORT, RESULT_ENCODING);

            if(!ObtainEncodingFromString(encodingStr, out info.UserResultEncoding))
                return false;

            info.ResultEncoding = info.UserResultEncoding;

            if (info.ResultEncoding != null)
                return true;

            info.ResultEncoding = MergeEncodingCalculator.CalculateResultEncoding(
                info.Base.Encoding, info.Left.Encoding, info.Right.Encoding) ?? defaultEncoding;

            return true;
        }

        /// <summary>
        /// A missing or empty file type leaves SyntaxType untouched. Matching is case-sensitive, so
        /// "text/xml" is rejected with a warning.
        /// </summary>
        static bool ObtainFileType(StringDictionary cla, MergeToolInfo info)
        {
            string fileType = ReadArgument(cla, FILE_TYPE_SHORT, FILE_TYPE);
            if (fileType == null || fileType == string.Empty)
            {
                return true;
            }

            switch(fileType)
            {
                case FILE_TYPE_CSHARP:
                    info.SyntaxType = FILE_TYPE_CSHARP;
                    break;
                case FILE_TYPE_XML:
                    info.SyntaxType = FILE_TYPE_XML;
                    break;
                case FILE_TYPE_NONE:
                    info.SyntaxType = "None";
                    break;
                default:
                {
                    string msg = string.Format(
                        MergetoolLocalization.GetString(
                            MergetoolLocalization.Name.FilesTypeNotValid),
                        fileType);

                    ShowArgumentsError(msg);
                    return false;
                }
            }
            return true;
        }

        static bool ObtainEncoding(StringDictionary cla, 
            out Encoding encoding)
        {
            string encodingStr = ReadArgument(cla,
                ENCODING_SHORT,
                ENCODING,
                OLD_ENCODING);

            return ObtainEncodingFromString(encodingStr, out encoding);
        }
        
        /// <summary>
        /// An empty string yields success with a null encoding, meaning "not given". An unknown
        /// name throws inside EncodingManager, and that is logged, shown as a warning and reported
        /// as false.
        /// </summary>
        static bool ObtainEncodingFromString(string encodingStr, out Encoding encoding)
        {
            encoding = null;

            if(string.IsNullOrEmpty(encodingStr))
                return true;
            try
            {
                encoding = EncodingManager.GetEncodingFromType(encodingStr);
                return true;
            }
            catch (Exception ex)
            {
                mLog.Error(ex.Message);
                ShowArgumentsError(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Without an --ignore option, the comparison method comes from the saved configuration
        /// rather than from None.
        /// </summary>
        static bool ObtainComparisonMethod(StringDictionary cla, MergeToolInfo info)
        {
            string diffOption = ReadArgument(
                cla, COMPARISON_METHOD_SHORT, COMPARISON_METHOD);

            ComparisonMethodTypes type = Codice.CM.Client.Differences.ComparisonMethodTypes.None;

            if(diffOption == null || diffOption == string.Empty)
            {
                info.ComparisonMethod = Codice.CM.Client.Differences.Graphic.ComparisonMethodConfiguration.Load();
                return true;
            }

            if (!ComparisonMethod.TryGetTypeFromString(
                    diffOption, ref type))
            {
                ShowArgumentsError(MergetoolLocalization.GetString(
                    MergetoolLocalization.Name.UnknownComparisonMethod, diffOption));
                return false;
            }

            info.ComparisonMethod = type;
            return true;
        }
        
        /// <summary>
        /// A missing value leaves MergeResolutionType at whatever default MergeToolInfo has.
        /// </summary>
        static bool ObtainMergeResolutionType(StringDictionary cla, MergeToolInfo info)
        {
            string mergeResolutionType = ReadArgument(
                cla, MERGETYPE_SHORT, MERGETYPE);

            if(mergeResolutionType == null || mergeResolutionType == string.Empty)
            {
                return true;
            }

            switch(mergeResolutionType.ToLower())
            {
                case MERGE_TYPE_FORCE:
                    info.MergeResolutionType = MergeResolutionType.Force;
                    break;
                case MERGE_TYPE_ONLY_DST:
                    info.MergeResolutionType = MergeResolutionType.OnlyDst;
                    break;
                case MERGE_TYPE_ONLY_ONE:
                    info.MergeResolutionType = MergeResolutionType.OnlyOne;
                    break;
                case MERGE_TYPE_ONLY_SRC:
                    info.MergeResolutionType = MergeResolutionType.OnlySrc;
                    break;
                case MERGE_TYPE_TRY:
                    info.MergeResolutionType = MergeResolutionType.Try;
                    break;
                default:
                {
                    ShowArgumentsError(MergetoolLocalization.GetString(
                        MergetoolLocalization.Name.MergeResolutionTypeNotValid,
                        mergeResolutionType));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads the whole extra info file into memory. The true argument lets StreamReader detect
        /// the encoding from a byte order mark. A missing path or file gives null without a
        /// warning.
        /// </summary>
        static string ObtainExtraInfo(StringDictionary cla)
        {
            string path = ReadArgument(cla, EXTRA_INFO_FILE);
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return null;

            using (StreamReader reader = new StreamReader(path, true))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// A presence flag; the argument's value is not read.
        /// </summary>
        static bool ObtainDeleteLeft(
            StringDictionary cla,
            string deleteLeftKey)
        {
            return cla[deleteLeftKey] != null;
        }

        /// <summary>
        /// The raw --progress text is passed to Progress, and the window title later shows its
        /// GetTotalString.
        /// </summary>
        static Progress ObtainProgress(StringDictionary cla)
        {
            string progress = ReadArgument(cla, PROGRESS_NAME);
            if (string.IsNullOrEmpty(progress))
                return null;

            return new Progress(progress);
        }

        static bool ObtainDeleteRight(
            StringDictionary cla,
            string deleteRightKey)
        {
            return cla[deleteRightKey] != null;
        }

        /// <summary>
        /// Checks the short key before the long key, but only presence matters.
        /// </summary>
        static bool ExistsArgument(StringDictionary cla, string shortKey, string longKey)
        {
            if (cla[shortKey] != null)
                return true;
            if (cla[longKey] != null)
                return true;
            return false;
        }

        /// <summary>
        /// Keys are tried in the given order, so earlier keys take precedence when both forms are
        /// supplied.
        /// </summary>
        static string ReadArgument(
            StringDictionary cla, params string[] keys)
        {
            foreach(string key in keys)
            {
                string argument = cla[key];
                if (argument != null)
                    return argument;
            }
            return null;
        }


        static void ShowArgumentsError(string message)
        {
            GuiMessage.ShowWarning(
                MergetoolLocalization.GetString(
                    MergetoolLocalization.Name.InvalidArgumentsTitle), message);
        }

        /// <summary>
        /// Used only to log encoding parse failures before they are shown to the user.
        /// </summary>
        static readonly ILog mLog = LogManager.GetLogger("MergeInfo");
    }
}
