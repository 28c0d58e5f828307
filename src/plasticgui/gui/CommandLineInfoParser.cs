/*
 * Converts parsed command-line arguments into a SemanticToolInfo, and converts part of one back
 * into text. GetSemanticToolInfo runs a fixed sequence of Obtain* steps. Each step reads options
 * through ReadArgument or ExistsArgument, where the short key wins over the long one, and writes
 * onto the same SemanticToolInfo. Some steps depend on earlier ones: silent mode needs automatic
 * mode, and language detection needs the contributors. Per-role options carry comma-separated
 * lists, which are paired by index into ItemContributors records. Bad input is raised by
 * ThrowArgumentsError as a plain Exception with a localized message.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Specialized;
using System.Collections.Generic;

using log4net;

using Codice.Client.Common;
using Codice.Tree;
using Codice.Utils;
using Codice.CM.SemanticMerge.Gui.Model;

namespace Codice.CM.SemanticMerge.Gui
{
    public class CommandLineInfoParser
    {
        /// <summary>
        /// True only for the file and symbolic-name keys of source, destination and base, and for
        /// the result-file keys, in either short or long form. Descriptor, owner, branch, changeset
        /// and comment keys return false.
        /// </summary>
        internal static bool IsContributor(string key)
        {
            return key == SRC_FILE
                || key == SRC_FILE_SHORT
                || key == SRC_NAME
                || key == SRC_NAME_SHORT
                || key == DST_FILE
                || key == DST_FILE_SHORT
                || key == DST_NAME
                || key == DST_NAME_SHORT
                || key == BASE_FILE
                || key == BASE_FILE_SHORT
                || key == BASE_NAME
                || key == BASE_NAME_SHORT
                || key == RESULT_FILE
                || key == RESULT_FILE_SHORT;
        }

        /// <summary>
        /// Passes null contributors and turns result-file validation on, so the contributors are
        /// parsed from the command line itself.
        /// </summary>
        public static SemanticToolInfo GetSemanticToolInfo(
            SemanticCommandLineArguments cla)
        {
            return GetSemanticToolInfo(cla, null, true);
        }

        /// <summary>
        /// When contributors are supplied, they are used as they are: no contributor options are
        /// parsed and the missing-result-file check is skipped. Steps run in a fixed order because
        /// later ones read fields set by earlier ones.
        /// </summary>
        public static SemanticToolInfo GetSemanticToolInfo(
            SemanticCommandLineArguments cla,
            List<ItemContributors> contributors,
            bool validateResultFile = true)
        {
            SemanticToolInfo result = new SemanticToolInfo();
            result.ItemContributors = contributors;

            // The second call only matters when neither -e nor --defaultencoding is present,
            // because -e is checked first in both calls. An unparsable name throws instead of
            // falling through.
            result.DefaultEncoding = GetEncodingFromArgument(cla, ENCODING_SHORT, ENCODING)
                ?? GetEncodingFromArgument(cla, ENCODING_SHORT, OLD_ENCODING);
            result.UserResultEncoding = GetEncodingFromArgument(cla, RESULT_ENCODING_SHORT, RESULT_ENCODING);

            // Must run before ObtainFileLanguage, which reads ItemContributors[0] when no language
            // is given.
            if (contributors == null)
                ObtainItemContributors(cla, result);

            ObtainExternalDiffTool(cla, result);
            ObtainExternalMergeTool(cla, result);
            ObtainExternal2WayMergeTool(cla, result);

            ObtainTabSpaces(cla, result);
            ObtainIncludeFormatChange(cla, result);
            ObtainMergeDeclarations(cla, result);
            ObtainProcessAllMerges(cla, result);
            ObtainIsAutomatic(cla, result);
            ObtainIsSilent(cla, result);
            ObtainNoLanguageWarning(cla, result);
            ObtainNoStructureWarning(cla, result);
            ObtainNoJVMWarning(cla, result);
            ObtainFileLanguage(cla, result);
            ObtainParserRunnerInfo(cla, result);
            ObtainDebug(cla, result);
            // Only the long key enables external parser logging; there is no short form.
            result.IsExternalParserLogEnabled = cla[LOG_EXTERNAL_PARSER] != null;
            ObtainEnableAutomationPeerForTesting(cla, result);
            ObtainFileToWriteOnActivateForTesting(cla, result);

            // A semantic diff returns here, so result encodings, extra info, progress, conflict
            // settings, result-file validation, merge id, log folder and merge info output are
            // never read for it.
            if (result.IsSemanticDiff())
                return result;

            // A user-given result encoding applies to every item. Otherwise each item's encoding
            // is derived from its three contributors' encodings.
            foreach (var itemContributor in result.ItemContributors)
                ObtainResultEncoding(result.UserResultEncoding, itemContributor);

            ObtainExtraInfo(cla, result);
            ObtainProgress(cla, result);
            result.AutomaticConflictResolution = ReadArgument(
                cla, AUTOMATIC_CONFLICT_RESOLUTION_SHORT, AUTOMATIC_CONFLICT_RESOLUTION);
            result.ConflictsReportFile = ReadArgument(
                cla, CONFLICTS_REPORT_FILE, CONFLICTS_REPORT_FILE_SHORT);

            // Runs only for contributors parsed here. Contributors supplied by the caller are
            // never validated against a result file.
            if (validateResultFile &&
                contributors == null &&
                result.IsResultFileNeeded())
                ThrowArgumentsError(SemanticLocalization.Name.NoResultFileForMerge);

            result.MergeId = ReadArgument(cla, MERGE_ID_SHORT, MERGE_ID);
            result.LogFolderName = ReadArgument(cla, LOG_FOLDER_SHORT, LOG_FOLDER);
            result.MergeInfoOutput = ReadArgument(
                cla, MERGE_INFO_OUTPUT_SHORT, MERGE_INFO_OUTPUT);
            return result;
        }

        /// <summary>
        /// Serializes the tool settings as newline-separated text. Valued options are written as
        /// key=value, with null or empty values skipped. Set flags follow as bare keys in a fixed
        /// order after all valued lines. Contributors, language and merge-specific values are not
        /// written.
        /// </summary>
        public static string GetCommandLineArguments(SemanticToolInfo info)
        {
            // StringDictionary enumerates in hash order, so the key=value lines do not keep the
            // order in which they were added.
            StringDictionary settingsArgs = new StringDictionary();

            if (info.ParserRunnerInfo != null)
            {
                settingsArgs.Add(VIRTUAL_MACHINE, info.ParserRunnerInfo.VirtualMachine);
                settingsArgs.Add(EXTERNAL_PARSER, info.ParserRunnerInfo.Command);
            }
            settingsArgs.Add(ENCODING, info.GetDefaultEncodingStr());
            settingsArgs.Add(RESULT_ENCODING, info.GetUserResultEncodingStr());
            settingsArgs.Add(EXT_DIFFTOOL, info.ExternalDiffTool);
            settingsArgs.Add(EXT_MERGETOOL, info.ExternalMergeTool);
            settingsArgs.Add(EXT_2WAYMERGETOOL, info.External2WayMergeTool);
            // TabSpaces always produces a non-empty string, so this line is always written.
            settingsArgs.Add(TAB_SPACES, info.TabSpaces.ToString());

            StringBuilder sb = new StringBuilder();

            foreach (string key in settingsArgs.Keys)
            {
                string value = settingsArgs[key];
                if (string.IsNullOrEmpty(value))
                    continue;
                sb.AppendLine(key + "=" + value);
            }

            if (info.IsAutomatic)
            {
                sb.AppendLine(AUTOMATIC);
            }

            if (info.IsSilent)
            {
                sb.AppendLine(SILENT);
            }

            if (info.MergeDeclarations)
            {
                sb.AppendLine(MERGE_DECL);
            }

            if (info.IncludeFormatChange)
            {
                sb.AppendLine(INCLUDE_FORMAT_CHANGE);
            }

            if (info.ProcessAllMerges)
            {
                sb.AppendLine(PROCESS_ALL_MERGES);
            }

            if (info.NoLanguageWarning)
            {
                sb.AppendLine(NO_LANG_WARN);
            }

            if (info.NoStructureWarning)
            {
                sb.AppendLine(NO_STRUCTURE_WARN);
            }

            if (info.NoJVMWarning)
            {
                sb.AppendLine(NO_JVM_WARN);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Returns null when neither key is given. An unknown encoding name becomes a localized
        /// argument error instead of the library exception.
        /// </summary>
        static Encoding GetEncodingFromArgument(
            SemanticCommandLineArguments cla,
            string shortKey,
            string longKey)
        {
            string encodingString = ReadArgument(cla, shortKey, longKey);
            if (string.IsNullOrEmpty(encodingString))
                return null;
            try
            {
                return EncodingManager.GetEncodingFromType(encodingString);
            }
            catch (Exception)
            {
                ThrowArgumentsError(SemanticLocalization.Name.NoValidEncoding, encodingString);
            }

            // C# requires a return on this path, since it cannot tell that ThrowArgumentsError
            // never returns.
            return null;
        }

        /// <summary>
        /// Builds one ItemContributors per source file. Every other list is forced to the same
        /// length. A list of the wrong length, or a missing one, becomes all nulls, which leaves
        /// those roles or names empty for every item. Owner, branch, changeset and comment are
        /// single values shared by all items of a role.
        /// </summary>
        static void ObtainItemContributors(
            SemanticCommandLineArguments cla,
            SemanticToolInfo info)
        {
            string[] srcFiles = GetContributorStrings(cla, SRC_FILE_SHORT, SRC_FILE);
            string[] dstFiles = GetContributorStrings(cla, DST_FILE_SHORT, DST_FILE);

            // The source list sets the item count. For example, "-s a.cs,b.cs" gives 2, so every
            // other list must also hold 2 entries to be used.
            int contributorsCount = srcFiles.Length;
            string[] baseFiles = GetContributorStrings(cla, BASE_FILE_SHORT, BASE_FILE, contributorsCount);
            string[] resultFiles = GetContributorStrings(cla, RESULT_FILE_SHORT, RESULT_FILE, contributorsCount);

            string[] srcDescriptorFiles = GetContributorStrings(cla, SRC_DESC_FILE_SHORT, SRC_DESC_FILE, contributorsCount);
            string[] dstDescriptorFiles = GetContributorStrings(cla, DST_DESC_FILE_SHORT, DST_DESC_FILE, contributorsCount);
            string[] baseDescriptorFiles = GetContributorStrings(cla, BASE_DESC_FILE_SHORT, BASE_DESC_FILE, contributorsCount);

            string[] srcNames = GetContributorStrings(cla, SRC_NAME_SHORT, SRC_NAME, contributorsCount);
            string[] dstNames = GetContributorStrings(cla, DST_NAME_SHORT, DST_NAME, contributorsCount);
            string[] baseNames = GetContributorStrings(cla, BASE_NAME_SHORT, BASE_NAME, contributorsCount);

            // The variables named base* here hold the --src* options and feed the source
            // contributor. The baseOwner* variables below feed the base contributor.
            string baseOwner = ReadArgument(cla, SRC_OWNER_SHORT, SRC_OWNER);
            string baseBranch = ReadArgument(cla, SRC_BRANCH_SHORT, SRC_BRANCH);
            string baseCset = ReadArgument(cla, SRC_CSET_SHORT, SRC_CSET);
            string baseComment = ReadArgument(cla, SRC_COMMENT_SHORT, SRC_COMMENT);

            string dstOwner = ReadArgument(cla, DST_OWNER_SHORT, DST_OWNER);
            string dstBranch = ReadArgument(cla, DST_BRANCH_SHORT, DST_BRANCH);
            string dstCset = ReadArgument(cla, DST_CSET_SHORT, DST_CSET);
            string dstComment = ReadArgument(cla, DST_COMMENT_SHORT, DST_COMMENT);

            string baseOwnerOwner = ReadArgument(cla, BASE_OWNER_SHORT, BASE_OWNER);
            string baseOwnerBranch = ReadArgument(cla, BASE_BRANCH_SHORT, BASE_BRANCH);
            string baseOwnerCset = ReadArgument(cla, BASE_CSET_SHORT, BASE_CSET);
            string baseOwnerComment = ReadArgument(cla, BASE_COMMENT_SHORT, BASE_COMMENT);

            // Runs before any contributor is built, so a mismatch in the destination list or an
            // empty source list throws before any temp file or encoding lookup.
            CheckContributors(dstFiles, baseFiles, resultFiles, contributorsCount);

            List<ItemContributors> contributors = new List<ItemContributors>(contributorsCount);

            for (int i = 0; i < contributorsCount; i++)
            {
                // Missing names arrive as null and become empty strings, not null.
                string srcSymbolicName = GetReadableFileName(srcNames[i]);
                string dstSymbolicName = GetReadableFileName(dstNames[i]);
                string baseSymbolicName = GetReadableFileName(baseNames[i]);

                SemanticContributorInfo srcContributor = BuildContributor(
                    srcFiles[i], srcDescriptorFiles[i], srcSymbolicName,
                    info.DefaultEncoding,
                    baseOwner, baseBranch, baseCset, baseComment);

                SemanticContributorInfo dstContributor = BuildContributor(
                    dstFiles[i], dstDescriptorFiles[i], dstSymbolicName,
                    info.DefaultEncoding,
                    dstOwner, dstBranch, dstCset, dstComment);

                SemanticContributorInfo baseContributor = BuildContributor(
                    baseFiles[i], baseDescriptorFiles[i], baseSymbolicName,
                    info.DefaultEncoding,
                    baseOwnerOwner, baseOwnerBranch, baseOwnerCset, baseOwnerComment);

                // The constructor takes base first, then source, then destination, then the result
                // path. Any of the three contributors may be null when its file was missing or
                // "null".
                ItemContributors itemContributors =
                        new ItemContributors(
                            baseContributor, srcContributor, dstContributor, resultFiles[i]);

                contributors.Add(itemContributors);
            }

            info.ItemContributors = contributors;
        }

        static void ObtainProcessAllMerges(
            SemanticCommandLineArguments cla,
            SemanticToolInfo info)
        {
            info.ProcessAllMerges = cla[PROCESS_ALL_MERGES] != null;
        }

        static void ObtainExternalMergeTool(
            SemanticCommandLineArguments cla,
            SemanticToolInfo info)
        {
            string mergeTool = ReadArgument(cla, EXT_MERGETOOL_SHORT, EXT_MERGETOOL);

            // "default" matches case-insensitively, because the input is lowercased before the
            // comparison.
            if (string.IsNullOrEmpty(mergeTool) ||
                mergeTool.ToLower() == EXT_MERGETOOL_SELECT_DEFAULT)
            {
                // In case no merge tool has been specified and OS is not Windows, then
                // the info.ExternalMergeTool will remain empty.
                if (!PlatformIdentifier.IsWindows())
                    return;

                // On Windows, both no value and "default" resolve to the command of the default
                // external merge tool.
                info.ExternalMergeTool = GetDefaultExternalToolCommand(ExternalToolType.Merge);
                return;
            }

            info.ExternalMergeTool = mergeTool;
        }

        /// <summary>
        /// Works like the merge-tool step, with the diff tool type: explicit values are kept
        /// verbatim, and defaults are filled in only on Windows.
        /// </summary>
        static void ObtainExternalDiffTool(
            SemanticCommandLineArguments cla,
            SemanticToolInfo info)
        {
            string diffToolArg = ReadArgument(cla, EXT_DIFFTOOL_SHORT, EXT_DIFFTOOL);
            if (string.IsNullOrEmpty(diffToolArg) ||
                diffToolArg.ToLower() == EXT_DIFFTOOL_SELECT_DEFAULT)
            {
                // In case no diff tool has been specified and OS is not Windows, then
                // the info.ExternalDiffTool will remain empty.
                if (!PlatformIdentifier.IsWindows())
                    return;

                info.ExternalDiffTool = GetDefaultExternalToolCommand(ExternalToolType.Diff);
                return;
            }

            info.ExternalDiffTool = diffToolArg;
        }

        static void ObtainExternal2WayMergeTool(
            SemanticCommandLineArguments cla,
            SemanticToolInfo info)
        {
            // Has no "default" keyword and no platform fallback: the field is set only when a
            // value is given.
            string mergeToolArg = ReadArgument(cla, EXT_2WAYMERGETOOL_SHORT, EXT_2WAYMERGETOOL);
            if (string.IsNullOrEmpty(mergeToolArg))
                return;

            info.External2WayMergeTool = mergeToolArg;
        }

        /// <summary>
        /// An empty value gives 4. "8" gives 8. "0" or "-2" are parsed and stored, then rejected. A
        /// non-number such as "abc" makes Convert throw; that is caught, and the step still reports
        /// NoValidTabSpaces with the original text.
        /// </summary>
        static void ObtainTabSpaces(
            SemanticCommandLineArguments cla,
            SemanticToolInfo info)
        {
            string tabSpaces = ReadArgument(cla, TAB_SPACES_SHORT, TAB_SPACES);
            if (string.IsNullOrEmpty(tabSpaces))
            {
                info.TabSpaces = TAB_SPACES_DEFAULT;
                return;
            }

            try
            {
                info.TabSpaces = Convert.ToInt32(tabSpaces);

                if (info.TabSpaces > 0)
                    return;
            }
            catch
            {
                // Convert.ToInt32 may return exception but we know what to do...
            }

            ThrowArgumentsError(SemanticLocalization.Name.NoValidTabSpaces, tabSpaces);
        }

        static void ObtainIncludeFormatChange(
            SemanticCommandLineArguments cla,
            SemanticToolInfo info)
        {
            // Only the long key is read. The value goes through a setter method instead of a
            // property.
            info.SetIncludeFormatChange(cla[INCLUDE_FORMAT_CHANGE] != null);
        }

        static void ObtainMergeDeclarations(
            SemanticCommandLineArguments cla,
            SemanticToolInfo info)
        {
            info.MergeDeclarations = cla[MERGE_DECL] != null;
        }

        static void ObtainIsAutomatic(
            SemanticCommandLineArguments cla,
            SemanticToolInfo info)
        {
            // Must run before ObtainIsSilent, which rejects silent mode unless IsAutomatic is
            // already true.
            info.IsAutomatic = ExistsArgument(cla, AUTOMATIC_SHORT, AUTOMATIC);
        }

        static void ObtainIsSilent(
            SemanticCommandLineArguments cla,
            SemanticToolInfo info)
        {
            // Only the long --silent key counts. Combining it without --automatic or -a throws
            // SilentWithoutAutomatic.
            info.IsSilent = cla[SILENT] != null; 
            if (info.IsSilent && !info.IsAutomatic)
                ThrowArgumentsError(SemanticLocalization.Name.SilentWithoutAutomatic);
        }

        static void ObtainNoLanguageWarning(
            SemanticCommandLineArguments cla,
            SemanticToolInfo info)
        {
            info.NoLanguageWarning = cla[NO_LANG_WARN] != null;
        }

        static void ObtainNoStructureWarning(
            SemanticCommandLineArguments cla,
            SemanticToolInfo info)
        {
            info.NoStructureWarning = cla[NO_STRUCTURE_WARN] != null;
        }

        static void ObtainNoJVMWarning(
            SemanticCommandLineArguments cla,
            SemanticToolInfo info)
        {
            info.NoJVMWarning = cla[NO_JVM_WARN] != null;
        }

        /// <summary>
        /// An explicit language must match one of the lowercase names exactly. Any other value,
        /// such as "CSharp", gives Unsupported even when an external parser is configured.
        /// </summary>
        static void ObtainFileLanguage(
            SemanticCommandLineArguments cla,
            SemanticToolInfo info)
        {
            string language = ReadArgument(cla, LANGUAGE_SHORT, LANGUAGE);
            bool isExternalParser = ExistsArgument(cla, EXTERNAL_PARSER_SHORT, EXTERNAL_PARSER);
            
            // Without an explicit language, detection tries the first item's destination file,
            // then its result file, and falls back to External only when an external parser option
            // exists. Otherwise the last detection's Unsupported stays.
            if (string.IsNullOrEmpty(language))
            {
                ItemContributors ic = info.ItemContributors[0];

                info.FileLanguage = LanguageDetector.DetectLanguageFromFile(
                    ic.Dst.FileInfo.FileName);

                if (info.FileLanguage != Language.Unsupported)
                    return;

                info.FileLanguage = LanguageDetector.DetectLanguageFromFile(
                    ic.ResultFile);

                if (info.FileLanguage != Language.Unsupported)
                    return;

                if (isExternalParser)
                    info.FileLanguage = Language.External;

                return;
            }

            switch (language)
            {
                case LANGUAGE_CSHARP:
                    info.FileLanguage = Language.CSharp;
                    return;
                case LANGUAGE_VB:
                    info.FileLanguage = Language.VB;
                    return;
                case LANGUAGE_JAVA:
                    info.FileLanguage = Language.Java;
                    return;
                case LANGUAGE_C:
                    info.FileLanguage = Language.C;
                    return;
                case LANGUAGE_CPLUSPLUS:
                    info.FileLanguage = Language.CPlusPlus;
                    return;
                case LANGUAGE_PHP:
                    info.FileLanguage = Language.PHP;
                    return;
            }

            info.FileLanguage = Language.Unsupported;
        }

        /// <summary>
        /// Creates ParserRunnerInfo when either the virtual machine or the parser command is given.
        /// The other value may then be null or empty. With neither, the field is not touched.
        /// </summary>
        static void ObtainParserRunnerInfo(
            SemanticCommandLineArguments cla,
            SemanticToolInfo info)
        {
            string vm = ReadArgument(cla, VIRTUAL_MACHINE_SHORT, VIRTUAL_MACHINE);
            string parserCommand = ReadArgument(cla, EXTERNAL_PARSER_SHORT, EXTERNAL_PARSER);

            if (string.IsNullOrEmpty(vm) && string.IsNullOrEmpty(parserCommand))
                return;

            info.ParserRunnerInfo = new ParserRunnerInfo(vm, parserCommand);
        }

        /// <summary>
        /// Resets the conflict flag on every call, so reusing an item does not keep a stale
        /// conflict. A non-null user encoding wins outright, and contributor encodings are compared
        /// only when it is null.
        /// </summary>
        public static void ObtainResultEncoding(
            Encoding userResultEncoding,
            ItemContributors contributor)
        {
            contributor.HasEncodingConflict = false;

            contributor.ResultEncoding = userResultEncoding;

            if (contributor.ResultEncoding != null)
                return;

            MergeContributorsEncoding(contributor);
        }

        /// <summary>
        /// A file that cannot be read does not fail parsing: the error is logged as a warning, the
        /// stack trace at debug level, and ExtraInfo is left as it was.
        /// </summary>
        static void ObtainExtraInfo(
            SemanticCommandLineArguments cla,
            SemanticToolInfo info)
        {
            string extraInfoFile = ReadArgument(cla, EXTRA_INFO_FILE_SHORT, EXTRA_INFO_FILE);
            if (string.IsNullOrEmpty(extraInfoFile))
                return;

            try
            {
                using (StreamReader sr = new StreamReader(extraInfoFile))
                {
                    info.ExtraInfo = sr.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                mLog.WarnFormat("Error while reading extended info file {0} : {1}",
                    extraInfoFile, ex.Message);

                mLog.DebugFormat(ex.StackTrace);
            }
        }

        static void ObtainProgress(
            SemanticCommandLineArguments cla,
            SemanticToolInfo info)
        {
            info.Progress = ReadArgument(cla, PROGRESS_SHORT, PROGRESS);
        }

        static void ObtainDebug(
            SemanticCommandLineArguments cla,
            SemanticToolInfo info)
        {
            // IsDebug is always set to false, whatever the arguments hold.
            info.IsDebug = false;
        }

        static void ObtainEnableAutomationPeerForTesting(
            SemanticCommandLineArguments cla,
            SemanticToolInfo info)
        {
            // The same long key is passed for both lookups, since this option has no short form.
            info.EnableAutomationPeerForTesting =
                ExistsArgument(cla, ENABLE_AUTOMATION_PEER_FOR_TESTING, ENABLE_AUTOMATION_PEER_FOR_TESTING);
        }

        static void ObtainFileToWriteOnActivateForTesting(
            SemanticCommandLineArguments cla,
            SemanticToolInfo info)
        {
            info.FileToWriteOnActivateForTesting =
                ReadArgument(cla, FILE_TO_WRITE_ON_ACTIVATE_FOR_TESTING, FILE_TO_WRITE_ON_ACTIVATE_FOR_TESTING);
        }

        /// <summary>
        /// Returns null for an empty path or the literal "null", and that role then has no
        /// contributor. Encoding is detected after any path replacement, so it reflects the file
        /// that will actually be read.
        /// </summary>
        static SemanticContributorInfo BuildContributor(
            string file,
            string descriptorFile,
            string name,
            Encoding userDefaultEncoding,
            string owner,
            string branch,
            string cset,
            string comment)
        {
            if (string.IsNullOrEmpty(file) || file == NULL_PATH)
                return null;

            SemanticContributorInfo result = new SemanticContributorInfo();

            result.Owner = owner;
            result.Branch = branch;
            result.Cset = cset;
            result.Comment = comment;

            // The literal "nul" is replaced with a newly written empty temporary file ending in
            // .tmp, so this contributor reads as empty content.
            if (file == GIT_ADDED_FILE_NAME)
                file = GetEmptyRevisionFile();

            SemanticMergeFileInfo fileInfo = new SemanticMergeFileInfo();

            fileInfo.SymbolicName = name;
            fileInfo.FileName = file;
            fileInfo.DescriptorFile = descriptorFile;

            fileInfo.Encoding = GetContributorEncoding(fileInfo.FileName, userDefaultEncoding);

            result.FileInfo = fileInfo;
            return result;
        }

        /// <summary>
        /// A length of 0 means no length is enforced. A missing argument then yields an empty
        /// array, so the caller can tell absence from presence by Length.
        /// </summary>
        static string[] GetContributorStrings(
            SemanticCommandLineArguments cla,
            string shortKey,
            string longKey)
        {
            return GetContributorStrings(cla, shortKey, longKey, 0);
        }

        /// <summary>
        /// Splitting keeps empty entries: "a,,b" gives three items with "" in the middle. With
        /// fixLength 3, "a,b" has length 2, so three nulls are returned instead of an error.
        /// </summary>
        static string[] GetContributorStrings(
            SemanticCommandLineArguments cla,
            string shortKey,
            string longKey,
            long fixLength)
        {
            string completeString = ReadArgument(cla, shortKey, longKey);
            if (string.IsNullOrEmpty(completeString))
                return new string[fixLength];

            string[] result = ReadArgument(cla, shortKey, longKey).Split(',');

            if (fixLength == 0)
                return result;

            if (result.Length != fixLength)
                return new string[fixLength];

            return result;
        }

        /// <summary>
        /// Picks the encoding in a fixed order of precedence: the one EncodingManager guesses for
        /// the file, then the user default, then EncodingManager's own default. The result is never
        /// null unless that library default is.
        /// </summary>
        public static Encoding GetContributorEncoding(
            string fileName,
            Encoding userDefaultEncoding)
        {
            Encoding autoGuessedEncoding = EncodingManager.GetEncoding(fileName);

            if (autoGuessedEncoding != null)
                return autoGuessedEncoding;

            if (userDefaultEncoding != null)
                return userDefaultEncoding;

            return EncodingManager.DefaultEncoding;
        }

        static string GetEmptyRevisionFile()
        {
            return TextDumper.DumpTextToTempFile(string.Empty, ".tmp");
        }

        /// <summary>
        /// Strips at most two trailing '#' segments. "dir/f.cs#A#B" becomes "dir/f.cs", then
        /// "f.cs". With one '#', "dir/f.cs#A" returns "dir/f.cs" with its directory kept. A name
        /// without '#' comes back unchanged, and null becomes "".
        /// </summary>
        static string GetReadableFileName(string symbolicName)
        {
            if (symbolicName == null)
                return string.Empty;

            int posOfHash = symbolicName.LastIndexOf("#");
            if (posOfHash == -1)
                return symbolicName;

            symbolicName = symbolicName.Substring(0, posOfHash);

            posOfHash = symbolicName.LastIndexOf("#");
            if (posOfHash == -1)
                return symbolicName;

            symbolicName = symbolicName.Substring(0, posOfHash);

            return Path.GetFileName(symbolicName);
        }

        /// <summary>
        /// Looks up the default tool of the given type and joins its executable and argument
        /// template into one command string.
        /// </summary>
        public static string GetDefaultExternalToolCommand(ExternalToolType type)
        {
            ExternalToolInfo externalToolInfo =
                ExternalToolInfoFactory.GetExternalToolInfo(type, ExternalTool.Default);

            return ToolCommandParser.GetToolCommand(
                externalToolInfo.ExecutableName, externalToolInfo.Arguments);
        }

        /// <summary>
        /// Expects Base, Src and Dst all to be set. Example: base A, src A, dst B gives B. Base A,
        /// src B, dst A gives B. Base A, src B, dst B gives B. Base A, src B, dst C flags a
        /// conflict and keeps the destination's C.
        /// </summary>
        public static void MergeContributorsEncoding(ItemContributors contributor)
        {
            Encoding baseEnc = contributor.Base.FileInfo.Encoding;
            Encoding srcEnc= contributor.Src.FileInfo.Encoding;
            Encoding dstEnc = contributor.Dst.FileInfo.Encoding;

            // src is Base (my version is the same as base, but diff):
            if (baseEnc == srcEnc)
            {
                contributor.ResultEncoding = dstEnc;
                return;
            }

            // dst is Base (dst version is the same as base):
            if (baseEnc == dstEnc)
            {
                contributor.ResultEncoding = srcEnc;
                return;
            }

            // dst and src are not Base (and could be the same or not):
            if (srcEnc == dstEnc)
            {
                contributor.ResultEncoding = dstEnc;
                return;
            }

            contributor.HasEncodingConflict = true;
            contributor.ResultEncoding = dstEnc;
        }

        /// <summary>
        /// Zero source files throws NoValidDstFiles. A destination list whose length differs from
        /// the source count throws a mismatch. Base and result lists of the wrong length also
        /// throw.
        /// </summary>
        static void CheckContributors(string[] dstFiles, string[] baseFiles, string[] resultFiles, int count)
        {
            if (count == 0)
                ThrowArgumentsError(SemanticLocalization.Name.NoValidDstFiles);

            if (dstFiles.Length != count)
                ThrowArgumentsError(SemanticLocalization.Name.DstFilesBaseFilesMismatch);

            // When there is no base, two way merge
            if (baseFiles.Length == 0)
                return;

            // Three way merge; check that all is ok
            if (baseFiles.Length != count || resultFiles.Length != count)
            {
                ThrowArgumentsError(SemanticLocalization.Name.DstFilesBaseFilesMismatch);
            }
        }

        /// <summary>
        /// Always throws a plain Exception whose text is the localized message formatted with the
        /// parameters.
        /// </summary>
        static void ThrowArgumentsError(SemanticLocalization.Name messageKey, params string[] parameters)
        {
            throw new Exception(string.Format(
                SemanticLocalization.GetString(messageKey),
                parameters));
        }

        /// <summary>
        /// The short key takes precedence when both keys are given. Null means neither key is
        /// present.
        /// </summary>
        static string ReadArgument(
            SemanticCommandLineArguments cla,
            string shortKey,
            string longKey)
        {
            string result = cla[shortKey];
            if (result == null)
            {
                result = cla[longKey];
            }
            return result;
        }

        static bool ExistsArgument(
            SemanticCommandLineArguments cla,
            string shortKey,
            string longKey)
        {
            return cla[shortKey] != null || cla[longKey] != null;
        }

        /// <summary>
        /// Used only to report extra-info files that fail to read.
        /// </summary>
        static readonly ILog mLog = LogManager.GetLogger("CommandLineInfoParser");

        const string SRC_FILE = "--source";
        const string DST_FILE = "--destination";
        const string BASE_FILE = "--base";
        const string RESULT_FILE = "--result";
        const string SRC_FILE_SHORT = "-s";
        const string DST_FILE_SHORT = "-d";
        const string BASE_FILE_SHORT = "-b";
        const string RESULT_FILE_SHORT = "-r";
        const string SRC_NAME = "--srcsymbolicname";
        const string DST_NAME = "--dstsymbolicname";
        const string BASE_NAME = "--basesymbolicname";
        const string SRC_NAME_SHORT = "-sn";
        const string DST_NAME_SHORT = "-dn";
        const string BASE_NAME_SHORT = "-bn";
        const string SRC_DESC_FILE = "--sourcedescriptor";
        const string DST_DESC_FILE = "--destinationdescriptor";
        const string BASE_DESC_FILE = "--basedescriptor";
        const string SRC_DESC_FILE_SHORT = "-sd";
        const string DST_DESC_FILE_SHORT = "-dd";
        const string BASE_DESC_FILE_SHORT = "-bd";
        const string SRC_OWNER = "--srcowner";
        const string DST_OWNER = "--dstowner";
        const string BASE_OWNER = "--baseowner";
        const string SRC_OWNER_SHORT = "-so";
        const string DST_OWNER_SHORT = "-do";
        const string BASE_OWNER_SHORT = "-bo";
        const string SRC_BRANCH = "--srcbranch";
        const string DST_BRANCH = "--dstbranch";
        const string BASE_BRANCH = "--basebranch";
        const string SRC_BRANCH_SHORT = "-sb";
        const string DST_BRANCH_SHORT = "-db";
        const string BASE_BRANCH_SHORT = "-bb";
        const string SRC_CSET = "--srccset";
        const string DST_CSET = "--dstcset";
        const string BASE_CSET = "--basecset";
        const string SRC_CSET_SHORT = "-sc";
        const string DST_CSET_SHORT = "-dc";
        const string BASE_CSET_SHORT = "-bc";
        const string SRC_COMMENT = "--srccomment";
        const string DST_COMMENT = "--dstcomment";
        const string BASE_COMMENT = "--basecomment";
        const string SRC_COMMENT_SHORT = "-sm";
        const string DST_COMMENT_SHORT = "-dm";
        const string EXTRA_INFO_FILE = "--extrainfofile";
        const string EXTRA_INFO_FILE_SHORT = "-ei";
        const string PROGRESS = "--progress";
        const string PROGRESS_SHORT = "-pg";
        const string BASE_COMMENT_SHORT = "-bm";

        const string LANGUAGE = "--fileslanguage";
        const string LANGUAGE_SHORT = "-l";
        const string LANGUAGE_CSHARP = "csharp";
        const string LANGUAGE_VB = "vb";
        const string LANGUAGE_JAVA = "java";
        const string LANGUAGE_CPLUSPLUS = "cplusplus";
        const string LANGUAGE_C = "c";
        const string LANGUAGE_PHP = "php";

        const string NO_LANG_WARN = "--nolangwarn";
        const string NO_STRUCTURE_WARN = "--nostructurewarn";
        const string NO_JVM_WARN = "--nojvmwarn";

        const string VIRTUAL_MACHINE = "--virtualmachine";
        const string VIRTUAL_MACHINE_SHORT = "-vm";
        const string EXTERNAL_PARSER = "--externalparser";
        const string EXTERNAL_PARSER_SHORT = "-ep";

        const string ENCODING = "--defaultencoding";
        const string OLD_ENCODING = "--filesencoding";
        const string ENCODING_SHORT = "-e";

        const string RESULT_ENCODING = "--resultencoding";
        const string RESULT_ENCODING_SHORT = "-re";

        const string TAB_SPACES = "--tabspaces";
        const string TAB_SPACES_SHORT = "-ts";
        /// <summary>
        /// Used when no tab-spaces value is given. Explicit values must be positive integers.
        /// </summary>
        const int TAB_SPACES_DEFAULT = 4;

        const string INCLUDE_FORMAT_CHANGE = "--include-format-change";
        const string MERGE_DECL = "--merge-decl";
        const string PROCESS_ALL_MERGES = "--process-all-merges";

        const string EXT_MERGETOOL_SHORT = "-emt";
        const string EXT_DIFFTOOL_SHORT = "-edt";
        const string EXT_MERGETOOL = "--externalmergetool";
        /// <summary>
        /// Compared against the lowercased user value, so this constant must stay lowercase.
        /// </summary>
        const string EXT_DIFFTOOL_SELECT_DEFAULT = "default";
        const string EXT_MERGETOOL_SELECT_DEFAULT = "default";
        const string EXT_DIFFTOOL = "--externaldifftool";

        const string EXT_2WAYMERGETOOL_SHORT = "-e2mt";
        const string EXT_2WAYMERGETOOL = "--external2waymergetool";

        const string CONFLICTS_REPORT_FILE = "--conflictsreportfile";
        const string CONFLICTS_REPORT_FILE_SHORT = "-crf";

        const string AUTOMATIC_CONFLICT_RESOLUTION = "--automaticresolution";
        const string AUTOMATIC_CONFLICT_RESOLUTION_SHORT = "-auto";

        const string MERGE_ID_SHORT = "-mid";
        const string MERGE_ID = "--mergeid";
        const string LOG_FOLDER_SHORT = "-lfn";
        const string LOG_FOLDER = "--logfoldername";

        const string LOG_EXTERNAL_PARSER = "--log-external-parser";

        const string AUTOMATIC = "--automatic";
        const string AUTOMATIC_SHORT = "-a";
        const string SILENT = "--silent";
        /// <summary>
        /// A contributor path equal to this literal is treated like an absent file.
        /// </summary>
        const string NULL_PATH = "null";
        const string MERGE_INFO_OUTPUT = "--mergeinfooutput";
        const string MERGE_INFO_OUTPUT_SHORT = "-mio";

        public const string ENABLE_AUTOMATION_PEER_FOR_TESTING = "--enable-automation-peer-for-testing";
        const string FILE_TO_WRITE_ON_ACTIVATE_FOR_TESTING = "--file-to-write-on-activate-for-testing";

        /// <summary>
        /// A contributor path equal to this value is replaced with an empty temporary file.
        /// </summary>
        public const string GIT_ADDED_FILE_NAME = "nul";
    }
}
