/*
 * Holds the settings and inputs of one semantic merge or diff run: the per-file contributor list,
 * language and parser details, encodings, external tool settings, output paths and behaviour
 * flags. Tab width and the format-change option live in a private Settings object and are reached
 * through wrapper properties. Clone and Update copy settings across field by field and share
 * reference members such as the contributor list rather than copying them. Both route the
 * format-change flag through SetIncludeFormatChange, which also changes a process-wide default
 * comparison method. Several query helpers read only the first contributor item, so they expect a
 * non-empty list.
 */
using System.Collections.Generic;
using System.Text;

using Codice.Client.Common;
using Codice.CM.Client.Differences;
using Codice.CM.Client.Differences.Graphic;
using Codice.CM.SemanticMerge;
using static Codice.CM.SemanticMerge.TextComparer;
using Codice.Tree;
using Codice.Utils;

using Codice.CM.SemanticMerge.Gui.Model;

namespace Codice.CM.SemanticMerge.Gui.Model
{
    using System.IO;

    public class SemanticToolInfo
    {
        /// <summary>
        /// Holds one entry per file. Clone and Update hand over this same list instance, so items
        /// added through one configuration also show up in the other.
        /// </summary>
        public List<ItemContributors> ItemContributors = new List<ItemContributors>();

        public Language FileLanguage { get; set; }

        public ParserRunnerInfo ParserRunnerInfo { get; set; }

        public Encoding DefaultEncoding { get; set; }

        public Encoding UserResultEncoding { get; set; }

        public string ExternalMergeTool { get; set; }
        public string ExternalDiffTool { get; set; }
        public string External2WayMergeTool { get; set; }

        public string Progress { get; set; }

        public string ExtraInfo { get; set; }

        /// <summary>
        /// Forwards to the private Settings object, so a new value also shows up in the object that
        /// TextSettings returns.
        /// </summary>
        public int TabSpaces
        {
            get
            {
                return mTextSettings.TabSpaces;
            }
            set
            {
                mTextSettings.TabSpaces = value;
            }
        }

        /// <summary>
        /// Read-only here. The value changes only through SetIncludeFormatChange, which also
        /// updates the global default comparison method.
        /// </summary>
        public bool IncludeFormatChange
        {
            get
            {
                return mTextSettings.IncludeFormatChange;
            }
        }

        public Settings TextSettings
        {
            get
            {
                return mTextSettings;
            }
        }

        public bool MergeDeclarations { get; set; }

        public bool ProcessAllMerges { get; set; }

        public string LogFolderName = "log";

        public string ConflictsReportFile;

        public string AutomaticConflictResolution;

        public string MergeId;

        public string MergeInfoOutput = null;

        public bool IsAutomatic { get; set; }
        public bool IsSilent { get; set; }
        public bool IsDebug { get; set; }
        public bool IsExternalParserLogEnabled { get; set; }
        public bool NoLanguageWarning { get; set; }
        public bool NoStructureWarning { get; set; }
        public bool NoJVMWarning { get; set; }
        public bool EnableAutomationPeerForTesting { get; set; }
        public string FileToWriteOnActivateForTesting { get; set; }

        /// <summary>
        /// Each instance owns its own Settings object. Clone and Update copy values into it instead
        /// of sharing it, so a clone's TextSettings can be changed independently.
        /// </summary>
        Settings mTextSettings = new Settings(
            4, false);

        /// <summary>
        /// Makes a shallow copy: flags and strings are copied, while ItemContributors,
        /// ParserRunnerInfo and the encodings are shared references.
        /// </summary>
        public SemanticToolInfo Clone()
        {
            SemanticToolInfo result = new SemanticToolInfo();

            result.ItemContributors = this.ItemContributors;

            result.FileLanguage = FileLanguage;

            result.ParserRunnerInfo = this.ParserRunnerInfo;

            result.DefaultEncoding = DefaultEncoding;

            result.UserResultEncoding = UserResultEncoding;

            result.ExternalMergeTool = ExternalMergeTool;
            result.ExternalDiffTool = ExternalDiffTool;
            result.External2WayMergeTool = External2WayMergeTool;

            result.Progress = Progress;

            result.ExtraInfo = ExtraInfo;

            result.TabSpaces = TabSpaces;
            // Using the setter instead of copying the field also resets
            // ComparisonMethodConfiguration.DefaultComparisonMethod to match this value.
            result.SetIncludeFormatChange(IncludeFormatChange);

            result.MergeDeclarations = MergeDeclarations;
            result.ProcessAllMerges = ProcessAllMerges;

            result.ConflictsReportFile = ConflictsReportFile;
            result.AutomaticConflictResolution = AutomaticConflictResolution;
            result.MergeId = MergeId;

            result.LogFolderName = LogFolderName;

            result.IsAutomatic = IsAutomatic;
            result.IsSilent = IsSilent;
            result.IsDebug = IsDebug;
            result.IsExternalParserLogEnabled = IsExternalParserLogEnabled;

            result.NoLanguageWarning = NoLanguageWarning;
            result.NoStructureWarning = NoStructureWarning;
            result.NoJVMWarning = NoJVMWarning;

            result.EnableAutomationPeerForTesting = EnableAutomationPeerForTesting;
            result.FileToWriteOnActivateForTesting = FileToWriteOnActivateForTesting;

            result.MergeInfoOutput = MergeInfoOutput;

            return result;
        }

        /// <summary>
        /// Overwrites this instance in place with the other's values, following the same sharing
        /// rules as Clone. MergeInfoOutput is the one field Clone copies that stays unchanged here.
        /// </summary>
        public void Update(SemanticToolInfo newConfiguration)
        {
            this.ItemContributors = newConfiguration.ItemContributors;

            FileLanguage = newConfiguration.FileLanguage;

            this.ParserRunnerInfo = newConfiguration.ParserRunnerInfo;

            DefaultEncoding = newConfiguration.DefaultEncoding;

            UserResultEncoding = newConfiguration.UserResultEncoding;

            ExternalMergeTool = newConfiguration.ExternalMergeTool;
            ExternalDiffTool = newConfiguration.ExternalDiffTool;
            External2WayMergeTool = newConfiguration.External2WayMergeTool;

            Progress = newConfiguration.Progress;

            ExtraInfo = newConfiguration.ExtraInfo;

            TabSpaces = newConfiguration.TabSpaces;
            SetIncludeFormatChange(newConfiguration.IncludeFormatChange);

            MergeDeclarations = newConfiguration.MergeDeclarations;
            ProcessAllMerges = newConfiguration.ProcessAllMerges;

            ConflictsReportFile = newConfiguration.ConflictsReportFile;
            AutomaticConflictResolution = newConfiguration.AutomaticConflictResolution;
            MergeId = newConfiguration.MergeId;

            LogFolderName = newConfiguration.LogFolderName;

            IsAutomatic = newConfiguration.IsAutomatic;
            IsSilent = newConfiguration.IsSilent;
            IsDebug = newConfiguration.IsDebug;
            IsExternalParserLogEnabled = newConfiguration.IsExternalParserLogEnabled;

            NoLanguageWarning = newConfiguration.NoLanguageWarning;
            NoStructureWarning = newConfiguration.NoStructureWarning;
            NoJVMWarning = newConfiguration.NoJVMWarning;

            EnableAutomationPeerForTesting = newConfiguration.EnableAutomationPeerForTesting;
            FileToWriteOnActivateForTesting = newConfiguration.FileToWriteOnActivateForTesting;
        }

        /// <summary>
        /// Returns true only for two or more items; an empty or single-item list gives false.
        /// </summary>
        public bool IsMultiFile()
        {
            return ItemContributors.Count > 1;
        }

        /// <summary>
        /// Decides from the first item alone: a missing ancestor means a diff rather than a merge.
        /// Throws ArgumentOutOfRangeException when the list is empty.
        /// </summary>
        public bool IsSemanticDiff()
        {
            return ItemContributors[0].Base == null;
        }

        const string DEFAULT_SYNTAX_TYPE = "text";

        public string GetDefaultSyntaxTypeExternalTool()
        {
            return DEFAULT_SYNTAX_TYPE;
        }

        /// <summary>
        /// Reloads mergetool.conf before every load, so the returned method follows the file as it
        /// currently is on disk.
        /// </summary>
        public ComparisonMethodTypes GetComparisonMethodExternalTool()
        {
            ConfigurationManager.ReloadFile("mergetool.conf");

            return ComparisonMethodConfiguration.Load();
        }

        public string GetDefaultEncodingStr()
        {
            return GetEncodingStr(DefaultEncoding);
        }

        public string GetUserResultEncodingStr()
        {
            return GetEncodingStr(UserResultEncoding);
        }

        /// <summary>
        /// Reports only the first item's result encoding, even when several files are merged.
        /// </summary>
        internal string GetContributorResultEncodingStr()
        {
            return GetEncodingStr(ItemContributors[0].ResultEncoding);
        }

        /// <summary>
        /// Stops at the first item without a result path; an empty list gives false.
        /// </summary>
        public bool HasAnyNullResult()
        {
            foreach (ItemContributors item in ItemContributors)
            {
                if (item.ResultFile == null)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Takes the extension from the first item's destination file name, e.g. "src/Foo.cs" gives
        /// ".cs". Dst must be non-null here, unlike in the name helpers below.
        /// </summary>
        public string GetFileExtension()
        {
            return Path.GetExtension(ItemContributors[0].Dst.FileInfo.FileName);
        }

        /// <summary>
        /// As a side effect, sets the process-wide
        /// ComparisonMethodConfiguration.DefaultComparisonMethod: true selects RecognizeAll and
        /// false selects IgnoreEolWhitespace, so every other instance sees the change too.
        /// </summary>
        public void SetIncludeFormatChange(bool value)
        {
            mTextSettings.IncludeFormatChange = value;

            ComparisonMethodConfiguration.DefaultComparisonMethod = mTextSettings.IncludeFormatChange
                ? ComparisonMethodTypes.RecognizeAll
                : ComparisonMethodTypes.IgnoreEolWhitespace;
        }

        /// <summary>
        /// Left maps to the source contributor. A missing Src gives an empty string rather than
        /// null.
        /// </summary>
        public static string GetLeftFileName(Model.ItemContributors item)
        {
            if (item.Src == null)
                return string.Empty;

            return item.Src.FileInfo.FileName;
        }

        public static string GetRightFileName(Model.ItemContributors item)
        {
            if (item.Dst == null)
                return string.Empty;

            return item.Dst.FileInfo.FileName;
        }

        public static string GetBaseFileName(Model.ItemContributors item)
        {
            if (item.Base == null)
                return string.Empty;

            return item.Base.FileInfo.FileName;
        }

        /// <summary>
        /// Uses the destination's symbolic name and falls back to the source's; with neither
        /// contributor present the result is empty.
        /// </summary>
        public static string GetResultFileName(Model.ItemContributors item)
        {
            if (item.Dst != null)
                return item.Dst.FileInfo.SymbolicName;

            if (item.Src != null)
                return item.Src.FileInfo.SymbolicName;

            return string.Empty;
        }

        /// <summary>
        /// A result file is needed only when no conflicts report file is configured and at least
        /// one item lacks a result path.
        /// </summary>
        internal bool IsResultFileNeeded()
        {
            return string.IsNullOrEmpty(ConflictsReportFile) && HasAnyNullResult();
        }

        /// <summary>
        /// Delegates to EncodingManager to turn the encoding into its string form; the encoding
        /// getters above all go through here.
        /// </summary>
        string GetEncodingStr(Encoding encoding)
        {
            return EncodingManager.GetTypeFromEncoding(encoding);
        }
    }
}
