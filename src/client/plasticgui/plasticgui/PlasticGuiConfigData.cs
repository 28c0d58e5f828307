/*
 * Reads, defaults, writes and debug-logs the GUI client's preferences, which are held as public
 * fields on one object and stored as string entries under the key constants below. Load starts
 * from a fully defaulted instance built by GetDefaultPlasticGuiConfigData. It then overrides each
 * field whose key ConfigurationManager reports as defined in the given file. A few fields draw on
 * another source instead: DefaultCloudServer can come from a companion file, and several others
 * fall back to the guiclient.conf settings rather than to the built-in default. Save goes the
 * other way, turning the fields into text with SetEntry before calling ConfigurationManager.Save
 * on the same file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Codice.CM.Client.Gui;
using PlasticGui.WorkspaceWindow.PendingChanges;
using Codice.LogWrapper;
using Codice.Utils;

namespace PlasticGui
{
    /// <summary>
    /// A plain mutable holder: callers read and assign the fields directly, and the static members
    /// handle defaults, persistence and logging. An instance made with new has null strings and
    /// zero or false values, so callers that need usable values should go through
    /// GetDefaultPlasticGuiConfigData or Load.
    /// </summary>
    public class PlasticGuiConfigData
    {
        /// <summary>
        /// These editor defaults are public so other code can share them, and
        /// GetDefaultPlasticGuiConfigData copies all four into the EditorOptions fields.
        /// </summary>
        public const int DEFAULT_TAB_SIZE = 4;
        public const bool DEFAULT_COVERT_TABS_TO_SPACES = true;
        public const bool DEFAULT_SHOW_WHITESPACES = false;
        public const bool DEFAULT_SHOW_EOL = false;

        /// <summary>
        /// Stored under the CloudOrganization key rather than a key named after the field. When
        /// loaded, it is normalized by GetDefaultCloudServerBackwardsCompatibility. It is empty
        /// when neither the file nor its companion defines that key.
        /// </summary>
        public string DefaultCloudServer;
        /// <summary>
        /// Falls back to GetStandardWorkspaceRoot whenever the stored value is null or empty, and
        /// recomputes it on each get. Assigning "" therefore makes the getter return the home-based
        /// wkspaces path, and Save writes that computed path rather than the blank.
        /// </summary>
        public string DefaultWorkspaceRoot
        {
            get
            {
                return string.IsNullOrEmpty(mDefaultWorkspaceRoot) ?
                    GetStandardWorkspaceRoot() : mDefaultWorkspaceRoot;
            }
            set
            {
                mDefaultWorkspaceRoot = value;
            }
        }
        /// <summary>
        /// Kept as the raw string stored under CurrentWorkspace; empty by default.
        /// </summary>
        public string CurrentWorkspace;

        public string LastUsedRepository;
        public string LastUsedRepServer;

        /// <summary>
        /// The CommitMoved flags and AllowedChangesPerUnit are each read only when their key
        /// exists, so an absent key keeps the default: true, 0.10, true, false and false in
        /// declaration order.
        /// </summary>
        public bool CommitCalculateManuallyMoved;
        /// <summary>
        /// Unlike the booleans around it, this is a double, read with GetDouble and written with
        /// double.ToString.
        /// </summary>
        public double AllowedChangesPerUnit;
        public bool CommitMovedBinOnlySameExtension;
        public bool CommitMovedTxtOnlySameExtension;
        public bool CommitMovedPreferSameNameMatch;

        /// <summary>
        /// Among these commit-view switches, CommitAlwaysSelectPrivateFiles, CommitUseChangeLists
        /// and CommitViewAsATree default to false. All the others default to true.
        /// </summary>
        public bool CommitShowChanged;
        public bool CommitShowCheckouts;
        public bool CommitShowDeleted;
        public bool CommitShowPrivates;
        public bool CommitAutoRefresh;
        public bool CommitAlwaysSelectPrivateFiles;
        public bool CommitUseChangeLists;
        public bool CommitGroupInCategories;
        public bool CommitViewAsATree;

        /// <summary>
        /// WorkspaceExplorerAutoRefresh defaults to true, while the three Show flags below it
        /// default to false.
        /// </summary>
        public bool WorkspaceExplorerAutoRefresh;
        public bool ShowHiddenChangedItems;
        public bool ShowIgnoredItems;
        public bool ShowCloakedItems;

        /// <summary>
        /// Defaults to DEFAULT_COMMENT_HISTORY_SIZE (10) and is overridden only by a stored int.
        /// </summary>
        public int CommentsHistorySize;
        /// <summary>
        /// Both header comment strings go through LoadOrMigratePreference. When this file lacks
        /// their keys they are copied from GuiClientConfigData, so their empty defaults never
        /// survive a Load.
        /// </summary>
        public string HeaderCommentMode;
        public string HeaderCommentStr;

        /// <summary>
        /// Backing store for DefaultWorkspaceRoot. It may hold null or empty, which the getter
        /// replaces with the standard root.
        /// </summary>
        string mDefaultWorkspaceRoot;

        /// <summary>
        /// Holds an AnnotateFields flag combination as a plain int, so it can be stored with int
        /// ToString and read with GetInt. The default ORs five flags together.
        /// </summary>
        public int AnnotateMetadataFields;
        /// <summary>
        /// An AnnotateBranchNameMode value cast to int; the default is None.
        /// </summary>
        public int AnnotateBranchNameMode;

        /// <summary>
        /// Nominally defaults to 7, but Load always replaces it: with the stored value if the key
        /// exists, or with the value from GuiClientConfigData if it does not.
        /// </summary>
        public int RecentWorkspacesCount;

        /// <summary>
        /// Written with bool.ToString instead of GetBoolStr. Both produce the same "True"/"False"
        /// text.
        /// </summary>
        public bool DisableAllHelp;

        /// <summary>
        /// Both flags default to false and are read only when their keys are present.
        /// </summary>
        public bool SignInSsoEnabled;
        public bool MergeRequestEnabled;

        /// <summary>
        /// Defaults to false. Save writes it only when it is true or when the key is already in the
        /// file.
        /// </summary>
        public bool DisplayDispatcherExceptions;

        /// <summary>
        /// Defaults to true. Its key text differs from the field name and must stay exactly as
        /// declared for existing entries to be found.
        /// </summary>
        public bool ShouldShowLaunchPlasticOrGluonWindow;

        /// <summary>
        /// The eight settings from here to WarnMergeWithChangedItems are resolved through
        /// LoadOrMigratePreference. Each takes this file's value if defined and otherwise the
        /// GuiClientConfigData value, except TextEditorFontFamily, which falls back to an empty
        /// string.
        /// </summary>
        public string ComparisonMethod;
        public string ResultEncoding;
        public string Encoding;
        public string TextEditorFontFamily;
        public string MergeResolutionType;
        /// <summary>
        /// Stored under the key CloseViewAndShowPendingChangesAfterMerge, and filled from the
        /// GuiClientConfigData property of that name when the key is absent.
        /// </summary>
        public bool CloseMergeAndOpenPendingChanges;
        public bool ErrorPendingChangesOnSwitch;
        public bool WarnMergeWithChangedItems;

        /// <summary>
        /// An int that defaults to 0 and is stored as its decimal text.
        /// </summary>
        public int BrExExpandedOptionsPanels;

        /// <summary>
        /// All four warning flags default to true. Only ShowEmptyCommentWarning falls back to
        /// GuiClientConfigData; the other three keep true when their key is absent.
        /// </summary>
        public bool ShowEmptyCommentWarning;
        public bool ShowEmptyShelveCommentWarning;
        public bool ShowExecuteQueryClearsFilterWarning;
        public bool ShowApplyDateFilterClearsQueryWarning;

        /// <summary>
        /// Defaults to 1 and is read with GetDouble when defined.
        /// </summary>
        public double ZoomLevel;

        /// <summary>
        /// These editor settings are stored under lowercase keys. Their defaults come from the
        /// public DEFAULT_ constants, plus an empty column guide list.
        /// </summary>
        public int EditorOptionsTabSize;
        public bool EditorOptionsConvertTabsToSpaces;
        public bool EditorOptionsShowWhiteSpaces;
        public bool EditorOptionsShowEOL;
        /// <summary>
        /// Any sequence of ints, persisted as comma-joined text by ColumnGuidesConverter. A null
        /// here is written as an empty entry, which loads back as an empty list.
        /// </summary>
        public IEnumerable<int> EditorOptionsColumnGuides;

        public bool ShowDeletedRepositories;
        public bool ShowEmbeddedShelveDiffs;
        /// <summary>
        /// All three embedded diff heights default to DEFAULT_EMBEDDED_DIFFS_HEIGHT_PERCENT (0.5)
        /// and are read as doubles.
        /// </summary>
        public double EmbeddedBranchExplorerDiffsHeightPercent;
        public double EmbeddedBranchesViewDiffsHeightPercent;
        public double EmbeddedChangesetsViewDiffsHeightPercent;

        /// <summary>
        /// ShowShelvesView and MergeRequestSidebarExpanded both default to true.
        /// </summary>
        public bool ShowShelvesView;

        public bool MergeRequestSidebarExpanded;

        /// <summary>
        /// Defaults to false, and is one of the few preferences included in the debug dump.
        /// </summary>
        public bool BranchesViewAsATree;

        /// <summary>
        /// This flag and the two AskForConfirmation flags below all default to true.
        /// </summary>
        public bool ShowEnableSwitchAndShelveDialog;

        public bool AskForConfirmationToDiscardShelve;
        public bool AskForConfirmationToHideBranch;

        /// <summary>
        /// Defaults to Ask. It is stored by enum name and parsed back case-insensitively on load.
        /// </summary>
        public UndoShelveBehavior ShelvingUndoBehavior;

        /// <summary>
        /// The cloud drive project and server are raw strings that default to empty. The welcome
        /// view flag defaults to true.
        /// </summary>
        public string LastUsedCloudDriveProject;
        public bool ShowCloudDriveWelcomeView;

        public string LastUsedCloudDriveServer;

        /// <summary>
        /// Defaults to true. It is loaded from the HandleMetaFiles key, or from RenameMetaFiles
        /// when only that one is present.
        /// </summary>
        public bool HandleMetaFiles;

        /// <summary>
        /// GetDefaultPlasticGuiConfigData does not assign this field, so it keeps the enum's zero
        /// value until a stored name is parsed.
        /// </summary>
        public NewCodeReviewBehavior NewCodeReviewBehavior;

        /// <summary>
        /// Key names as they appear in the config file. The string values, not the constant or
        /// field names, must stay stable, or existing entries will no longer be found. Several
        /// differ from their fields; for example, DefaultCloudServer is stored as
        /// CloudOrganization.
        /// </summary>
        const string CLOUD_ORGANIZATION_KEY = "CloudOrganization";
        const string CURRENT_WORKSPACE_KEY = "CurrentWorkspace";
        const string DEFAULT_WORKSPACE_ROOT_KEY = "DefaultWorkspaceRoot";
        const string LAST_USED_REPOSITORY_KEY = "LastUsedRepository";
        const string LAST_USED_REP_SERVER_KEY = "LastUsedRepServer";

        const string COMMIT_CALCULATE_MANUALLY_MOVED_KEY = "CommitCalculateManuallyMoved";
        const string COMMIT_MOVED_ALLOWED_CHANGES_PER_UNIT = "AllowedChangesPerUnit";
        const string COMMIT_MOVED_BIN_ONLY_SAME_EXTENSION_KEY = "CommitMovedBinOnlySameExtension";
        const string COMMIT_MOVED_TXT_ONLY_SAME_EXTENSION_KEY = "CommitMovedTxtOnlySameExtension";
        const string COMMIT_MOVED_PREFER_SAME_NAME_MATCH_KEY = "CommitMovedPreferSameNameMatch";

        const string COMMIT_SHOW_CHANGED_KEY = "CommitShowChanged";
        const string COMMIT_SHOW_CHECKOUTS_KEY = "CommitShowCheckouts";
        const string COMMIT_SHOW_DELETE_KEY = "CommitShowDeleted";
        const string COMMIT_SHOW_PRIVATES_KEY = "CommitShowPrivates";
        const string COMMIT_AUTO_REFRESH = "CommitAutoRefresh";
        /// <summary>
        /// The key text is CommitSelectPrivateFiles, which differs from the field name
        /// CommitAlwaysSelectPrivateFiles.
        /// </summary>
        const string COMMIT_ALWAYS_SELECT_PRIVATE_FILES = "CommitSelectPrivateFiles";

        const string SHOW_HIDDEN_CHANGED_ITEMS_KEY = "ShowHiddenChangedItems";
        const string SHOW_IGNORED_ITEMS_KEY = "ShowIgnoredItems";
        const string SHOW_CLOAKED_ITEMS_KEY = "ShowCloakedItems";

        const string COMMENTS_HISTORY_SIZE = "CommentsHistorySize";
        const string HEADER_COMMENT_MODE = "HeaderCommentMode";
        const string HEADER_COMMENT_STRING = "HeaderCommentString";

        const string ANNOTATE_METADATA_FIELDS = "AnnotateMetadataFields";
        const string ANNOTATE_BRANCH_NAME_MODE = "AnnotateBranchNameMode";

        const string RECENT_WORKSPACES_COUNT = "RecentWorkspacesCount";

        const string WORKSPACE_EXPLORER_AUTO_REFRESH = "WorkspaceExplorerAutoRefresh";

        /// <summary>
        /// Not a config key: this folder name is appended to the home path by
        /// GetStandardWorkspaceRoot.
        /// </summary>
        const string WORKSPACES_DIR_NAME = "wkspaces";

        const string DISABLE_ALL_HELP = "DisableAllHelp";

        const string SIGN_IN_SSO_ENABLED = "SignInSsoEnabled";
        const string MERGE_REQUEST_ENABLED = "MergeRequestEnabled";

        const string DISPLAY_DISPATCHER_EXCEPTIONS = "DisplayDispatcherExceptions";

        /// <summary>
        /// Load and Save both use this one constant, so reads and writes stay paired on the same
        /// key text.
        /// </summary>
        const string SHOULD_SHOW_LAUNCH_PLASTIC_OR_GLUON_WINDOW = "ShowShowLaunchPlasticOrGluonWindow";

        const string COMMIT_USE_CHANGELISTS = "CommitUseChangeLists";
        const string COMMIT_GROUP_IN_CATEGORIES = "CommitGroupInCategories";
        const string COMMIT_VIEW_AS_A_TREE = "CommitViewAsATree";

        const string COMPARISON_METHOD = "ComparisonMethod";
        const string RESULT_ENCODING = "ResultEncoding";
        const string ENCODING = "Encoding";
        const string TEXT_EDITOR_FONT_FAMILY = "TextEditorFontFamily";
        const string MERGE_RESOLUTION_TYPE = "MergeResolutionType";
        /// <summary>
        /// The key text differs from the field CloseMergeAndOpenPendingChanges, and it matches the
        /// property name read from GuiClientConfigData.
        /// </summary>
        const string CLOSE_VIEW_SHOW_PENDING_CHANGES_AFTER_MERGE = "CloseViewAndShowPendingChangesAfterMerge";
        const string ERROR_PENDING_CHANGES_ON_SWITCH = "ErrorPendingChangesOnSwitch";
        const string WARN_MERGE_WITH_CHANGED_ITEMS = "WarnMergeWithChangedItems";

        const string BREX_EXPANDED_OPTIONS_PANELS = "BranchExplorerExpandedOptionsPanels";

        const string SHOW_EMPTY_COMMENT_WARNING = "ShowEmptyCommentWarning";
        const string SHOW_EMPTY_SHELVE_COMMENT_WARNING = "ShowEmptyShelveCommentWarning";
        const string SHOW_EXECUTE_QUERY_CLEARS_FILTER_WARNING = "ShowExecuteQueryClearsFilterWarning";
        const string SHOW_APPLY_DATE_FILTER_CLEARS_QUERY_WARNING = "ShowApplyDateFilterClearsQueryWarning";

        /// <summary>
        /// The editor option keys are lowercase, unlike the rest, and lookups use these exact
        /// strings.
        /// </summary>
        const string EDITOR_OPTIONS_CONVERT_TABS_TO_SPACES = "converttabstospaces";
        const string EDITOR_OPTIONS_SHOW_WHITESPACES = "showwhitespaces";
        const string EDITOR_OPTIONS_SHOW_EOL = "showeol";
        const string EDITOR_OPTIONS_TAB_SIZE = "tabsize";
        const string EDITOR_OPTIONS_COLUMN_GUIDES = "columnguides";

        const string SHOW_DELETED_REPOSITORIES = "ShowDeletedRepositories";
        const string SHOW_EMBEDDED_SHELVE_DIFFS = "ShowEmbeddedShelveDiffs";
        const string EMBEDDED_BREX_DIFFS_HEIGHT_PERCENT = "EmbeddedBranchExplorerDiffsHeightPercent";
        const string EMBEDDED_BRANCHES_VIEW_DIFFS_HEIGHT_PERCENT = "EmbeddedBranchesViewDiffsHeightPercent";
        const string EMBEDDED_CHANGESETS_VIEW_DIFFS_HEIGHT_PERCENT = "EmbeddedChangesetsViewDiffsHeightPercent";
        const string SHOW_SHELVES_VIEW = "ShowShelvesView";

        const string MERGE_REQUEST_SIDEBAR_EXPANDED = "MergeRequestSidebarExpanded";

        const string SHELVING_UNDO_BEHAVIOR = "ShelvingUndoBehavior";

        const string BRANCHES_VIEW_AS_A_TREE = "BranchesViewAsATree";

        const string SHOW_ENABLE_SWITCH_AND_SHELVE_DIALOG = "ShowEnableSwitchAndShelveDialog";

        const string ASK_FOR_CONFIRMATION_TO_DISCARD_SHELVE = "AskForConfirmationToDiscardShelve";

        const string ASK_FOR_CONFIRMATION_TO_HIDE_BRANCH = "AskForConfirmationToHideBranch";

        const string NEW_CODE_REVIEW_BEHAVIOR = "NewCodeReviewBehavior";

        const string SHOW_CLOUD_DRIVE_WELCOME_VIEW = "ShowCloudDriveWelcomeView";

        const string LAST_USED_CLOUD_DRIVE_PROJECT = "LastUsedCloudDriveProject";

        const string LAST_USED_CLOUD_DRIVE_SERVER = "LastUsedCloudDriveServer";

        const string HANDLE_META_FILES = "HandleMetaFiles";
        /// <summary>
        /// Read only when HandleMetaFiles is absent, and never written by SaveConfigData. After the
        /// first save, the HandleMetaFiles key decides the value.
        /// </summary>
        const string RENAME_META_FILES = "RenameMetaFiles"; // that's the old one

        const string ZOOM_LEVEL = "ZoomLevel";

        /// <summary>
        /// The defaults for comment history size and recent workspaces count, applied by
        /// GetDefaultPlasticGuiConfigData.
        /// </summary>
        const int DEFAULT_COMMENT_HISTORY_SIZE = 10;
        const int DEFAULT_RECENT_WORKSPACES_COUNT = 7;

        /// <summary>
        /// Shared by all three embedded diff height fields.
        /// </summary>
        const double DEFAULT_EMBEDDED_DIFFS_HEIGHT_PERCENT = 0.5;

        /// <summary>
        /// Assigned by GetDefaultPlasticGuiConfigData, but LoadConfigData always reassigns both
        /// fields through LoadOrMigratePreference. After Load they hold this file's value or the
        /// GuiClientConfigData one.
        /// </summary>
        const string DEFAULT_COMPARISON_METHOD = "NotIgnore";
        const string DEFAULT_MERGE_RESOLUTION_TYPE = "Forced";

        /// <summary>
        /// Converts the column guide list to and from the comma-separated text stored under
        /// columnguides.
        /// </summary>
        static class ColumnGuidesConverter
        {
            /// <summary>
            /// Never returns null: null or empty text yields an empty list. The text is split on
            /// commas with empty pieces dropped, and each piece int.TryParse accepts is kept in
            /// order, duplicates included, while the rest are skipped. For "80, 120,,x,80" the
            /// pieces are "80", " 120", "x" and "80", giving [80, 120, 80], because TryParse allows
            /// surrounding whitespace.
            /// </summary>
            internal static List<int> FromString(string columnGuides)
            {
                List<int> result = new List<int>();

                if (string.IsNullOrEmpty(columnGuides))
                    return result;

                string[] strVals = columnGuides.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                foreach (string strVal in strVals)
                {
                    int intVal;
                    if (int.TryParse(strVal, out intVal))
                        result.Add(intVal);
                }

                return result;
            }

            /// <summary>
            /// Inverse of FromString. [80, 120] becomes "80,120", and both an empty list and null
            /// become "", which load back as an empty list.
            /// </summary>
            internal static string ToString(IEnumerable<int> columnGuides)
            {
                if (columnGuides == null)
                    return string.Empty;

                return string.Join(",", columnGuides.Select(c => c.ToString()).ToArray());
            }
        }

        /// <summary>
        /// Derives the companion file for the cloud organization lookup from the file name alone,
        /// then delegates to the two-argument overload.
        /// </summary>
        public static PlasticGuiConfigData Load(string configFile)
        {
            return Load(configFile, GetAlternativeConfigFileForCloudOrganization(configFile));
        }

        /// <summary>
        /// The alternative file is consulted only for DefaultCloudServer. Every other field comes
        /// from configFile, from defaults, or from GuiClientConfigData.
        /// </summary>
        public static PlasticGuiConfigData Load(string configFile, string alternativeConfigFile)
        {
            mLog.Debug("Loading gui client configuration");

            PlasticGuiConfigData data = LoadConfigData(
                configFile, alternativeConfigFile);

            // Logging runs after loading, so the dump shows resolved values, including defaulted
            // and fallback ones.
            LogData("Load", configFile, data);

            return data;
        }

        /// <summary>
        /// Builds a new, fully populated instance on each call, so callers can change it freely.
        /// LoadConfigData starts from this object, so each value set here is what an absent key
        /// leaves in place. The exception is the fields resolved by LoadOrMigratePreference, which
        /// are always reassigned.
        /// </summary>
        public static PlasticGuiConfigData GetDefaultPlasticGuiConfigData()
        {
            PlasticGuiConfigData result = new PlasticGuiConfigData();

            result.DefaultCloudServer = string.Empty;
            result.CurrentWorkspace = string.Empty;
            // Assigns the computed standard path explicitly, so even the backing field is
            // non-empty in a default instance.
            result.DefaultWorkspaceRoot = GetStandardWorkspaceRoot();
            result.LastUsedRepository = string.Empty;
            result.LastUsedRepServer = string.Empty;

            result.CommitCalculateManuallyMoved = true;
            result.AllowedChangesPerUnit = 0.10;
            result.CommitMovedBinOnlySameExtension = true;
            result.CommitMovedTxtOnlySameExtension = false;
            result.CommitMovedPreferSameNameMatch = false;

            result.CommitShowChanged = true;
            result.CommitShowCheckouts = true;
            result.CommitShowDeleted = true;
            result.CommitShowPrivates = true;
            result.CommitAutoRefresh = true;
            result.CommitAlwaysSelectPrivateFiles = false;
            result.CommitUseChangeLists = false;
            result.CommitGroupInCategories = true;
            result.CommitViewAsATree = false;

            result.ShowHiddenChangedItems = false;
            result.ShowIgnoredItems = false;
            result.ShowCloakedItems = false;

            result.CommentsHistorySize = DEFAULT_COMMENT_HISTORY_SIZE;
            result.HeaderCommentMode = string.Empty;
            result.HeaderCommentStr = string.Empty;

            // The enums are cast to int because the fields are ints, and Save writes that int's
            // text.
            result.AnnotateMetadataFields = (int)GetDefaultAnnotateMetadataFields();
            result.AnnotateBranchNameMode = (int)GetDefaultAnnotateBranchNameMode();

            result.RecentWorkspacesCount = DEFAULT_RECENT_WORKSPACES_COUNT;

            result.WorkspaceExplorerAutoRefresh = true;
            result.DisableAllHelp = false;

            result.SignInSsoEnabled = false;
            result.MergeRequestEnabled = false;

            result.DisplayDispatcherExceptions = false;

            result.ShouldShowLaunchPlasticOrGluonWindow = true;

            result.ComparisonMethod = DEFAULT_COMPARISON_METHOD;
            result.ResultEncoding = string.Empty;
            result.Encoding = string.Empty;
            result.TextEditorFontFamily = string.Empty;
            result.MergeResolutionType = DEFAULT_MERGE_RESOLUTION_TYPE;
            result.CloseMergeAndOpenPendingChanges = true;
            result.ErrorPendingChangesOnSwitch = true;
            result.WarnMergeWithChangedItems = false;

            result.BrExExpandedOptionsPanels = 0;

            result.ShowEmptyCommentWarning = true;
            result.ShowEmptyShelveCommentWarning = true;
            result.ShowExecuteQueryClearsFilterWarning = true;
            result.ShowApplyDateFilterClearsQueryWarning = true;

            result.ZoomLevel = 1;

            result.EditorOptionsTabSize = DEFAULT_TAB_SIZE;
            result.EditorOptionsConvertTabsToSpaces = DEFAULT_COVERT_TABS_TO_SPACES;
            result.EditorOptionsShowWhiteSpaces = DEFAULT_SHOW_WHITESPACES;
            result.EditorOptionsShowEOL = DEFAULT_SHOW_EOL;
            // An empty list rather than null, matching what FromString returns for a blank entry.
            result.EditorOptionsColumnGuides = new List<int>();

            result.ShowDeletedRepositories = false;
            result.ShowEmbeddedShelveDiffs = true;
            result.EmbeddedBranchExplorerDiffsHeightPercent = DEFAULT_EMBEDDED_DIFFS_HEIGHT_PERCENT;
            result.EmbeddedBranchesViewDiffsHeightPercent = DEFAULT_EMBEDDED_DIFFS_HEIGHT_PERCENT;
            result.EmbeddedChangesetsViewDiffsHeightPercent = DEFAULT_EMBEDDED_DIFFS_HEIGHT_PERCENT;

            result.ShelvingUndoBehavior = UndoShelveBehavior.Ask;

            result.ShowShelvesView = true;
            result.MergeRequestSidebarExpanded = true;

            result.BranchesViewAsATree = false;

            result.ShowEnableSwitchAndShelveDialog = true;

            result.AskForConfirmationToDiscardShelve = true;
            result.AskForConfirmationToHideBranch = true;

            result.LastUsedCloudDriveProject = string.Empty;

            result.LastUsedCloudDriveServer = string.Empty;

            result.ShowCloudDriveWelcomeView = true;

            result.HandleMetaFiles = true;
            return result;
        }

        /// <summary>
        /// Logs first, then sets all the entries for configFile, and only then calls
        /// ConfigurationManager.Save for that same file.
        /// </summary>
        public static void Save(string configFile, PlasticGuiConfigData data)
        {
            LogData("Save", configFile, data);

            SaveConfigData(configFile, data);

            ConfigurationManager.Save(configFile);
        }

        static AnnotateBranchNameMode GetDefaultAnnotateBranchNameMode()
        {
            return Codice.CM.Client.Gui.AnnotateBranchNameMode.None;
        }

        /// <summary>
        /// Joins the platform home path with wkspaces, giving &lt;home&gt;/wkspaces. It is
        /// recomputed on every call, so it follows the current home path.
        /// </summary>
        static string GetStandardWorkspaceRoot()
        {
            return Path.Combine(
                Codice.Client.Common.Platform.GetHomePath(), WORKSPACES_DIR_NAME);
        }

        /// <summary>
        /// The ORed flags become the int default of AnnotateMetadataFields.
        /// </summary>
        static AnnotateFields GetDefaultAnnotateMetadataFields()
        {
            return AnnotateFields.Changeset | AnnotateFields.ChangesetDate | AnnotateFields.Author | AnnotateFields.Branch | AnnotateFields.Task;
        }

        /// <summary>
        /// Starts from GetDefaultPlasticGuiConfigData and overrides one field per key found in
        /// filename. A file with none of these keys therefore yields the defaults, apart from the
        /// fields filled from GuiClientConfigData. Most fields follow the HasEntryDefined-then-Get
        /// pattern, and only DefaultCloudServer looks at alternativeFilename.
        /// </summary>
        static PlasticGuiConfigData LoadConfigData(
            string filename, string alternativeFilename)
        {
            PlasticGuiConfigData result = GetDefaultPlasticGuiConfigData();

            // Resolved from two files: this file's CloudOrganization entry wins, then the
            // alternative's, and otherwise the value is empty.
            result.DefaultCloudServer = GetDefaultCloudServer(
                filename, alternativeFilename);

            // Each block like this reads a key only if it is defined, so an absent key leaves the
            // default in place.
            if (ConfigurationManager.HasEntryDefined(filename, CURRENT_WORKSPACE_KEY))
            {
                result.CurrentWorkspace = ConfigurationManager.GetEntry(filename, CURRENT_WORKSPACE_KEY);
            }

            // Goes through the property setter, so a stored empty value still reads back as the
            // standard root.
            if (ConfigurationManager.HasEntryDefined(filename, DEFAULT_WORKSPACE_ROOT_KEY))
            {
                result.DefaultWorkspaceRoot = ConfigurationManager.GetEntry(filename, DEFAULT_WORKSPACE_ROOT_KEY);
            }

            if (ConfigurationManager.HasEntryDefined(filename, LAST_USED_REPOSITORY_KEY))
            {
                result.LastUsedRepository = ConfigurationManager.GetEntry(filename, LAST_USED_REPOSITORY_KEY);
            }

            if (ConfigurationManager.HasEntryDefined(filename, LAST_USED_REP_SERVER_KEY))
            {
                result.LastUsedRepServer = ConfigurationManager.GetEntry(filename, LAST_USED_REP_SERVER_KEY);
            }

            if (ConfigurationManager.HasEntryDefined(filename, COMMIT_CALCULATE_MANUALLY_MOVED_KEY))
            {
                result.CommitCalculateManuallyMoved = ConfigurationManager.GetBool(
                    filename, COMMIT_CALCULATE_MANUALLY_MOVED_KEY);
            }

            if (ConfigurationManager.HasEntryDefined(filename, COMMIT_MOVED_ALLOWED_CHANGES_PER_UNIT))
            {
                result.AllowedChangesPerUnit = ConfigurationManager.GetDouble(
                    filename, COMMIT_MOVED_ALLOWED_CHANGES_PER_UNIT);
            }

            if (ConfigurationManager.HasEntryDefined(filename, COMMIT_MOVED_BIN_ONLY_SAME_EXTENSION_KEY))
            {
                result.CommitMovedBinOnlySameExtension = ConfigurationManager.GetBool(
                    filename, COMMIT_MOVED_BIN_ONLY_SAME_EXTENSION_KEY);
            }

            if (ConfigurationManager.HasEntryDefined(filename, COMMIT_MOVED_TXT_ONLY_SAME_EXTENSION_KEY))
            {
                result.CommitMovedTxtOnlySameExtension = ConfigurationManager.GetBool(
                    filename, COMMIT_MOVED_TXT_ONLY_SAME_EXTENSION_KEY);
            }

            if (ConfigurationManager.HasEntryDefined(filename, COMMIT_MOVED_PREFER_SAME_NAME_MATCH_KEY))
            {
                result.CommitMovedPreferSameNameMatch = ConfigurationManager.GetBool(
                    filename, COMMIT_MOVED_PREFER_SAME_NAME_MATCH_KEY);
            }

            if (ConfigurationManager.HasEntryDefined(filename, COMMIT_SHOW_CHANGED_KEY))
            {
                result.CommitShowChanged = ConfigurationManager.GetBool(
                    filename, COMMIT_SHOW_CHANGED_KEY);
            }

            if (ConfigurationManager.HasEntryDefined(filename, COMMIT_SHOW_CHECKOUTS_KEY))
            {
                result.CommitShowCheckouts = ConfigurationManager.GetBool(
                    filename, COMMIT_SHOW_CHECKOUTS_KEY);
            }

            if (ConfigurationManager.HasEntryDefined(filename, COMMIT_SHOW_DELETE_KEY))
            {
                result.CommitShowDeleted = ConfigurationManager.GetBool(
                    filename, COMMIT_SHOW_DELETE_KEY);
            }

            if (ConfigurationManager.HasEntryDefined(filename, COMMIT_SHOW_PRIVATES_KEY))
            {
                result.CommitShowPrivates = ConfigurationManager.GetBool(
                    filename, COMMIT_SHOW_PRIVATES_KEY);
            }

            if (ConfigurationManager.HasEntryDefined(filename, COMMIT_AUTO_REFRESH))
            {
                result.CommitAutoRefresh = ConfigurationManager.GetBool(
                    filename, COMMIT_AUTO_REFRESH);
            }

            if (ConfigurationManager.HasEntryDefined(filename, COMMIT_ALWAYS_SELECT_PRIVATE_FILES))
            {
                result.CommitAlwaysSelectPrivateFiles = ConfigurationManager.GetBool(
                    filename, COMMIT_ALWAYS_SELECT_PRIVATE_FILES);
            }

            if (ConfigurationManager.HasEntryDefined(filename, COMMIT_USE_CHANGELISTS))
            {
                result.CommitUseChangeLists = ConfigurationManager.GetBool(
                    filename, COMMIT_USE_CHANGELISTS);
            }

            if (ConfigurationManager.HasEntryDefined(filename, COMMIT_GROUP_IN_CATEGORIES))
            {
                result.CommitGroupInCategories = ConfigurationManager.GetBool(
                    filename, COMMIT_GROUP_IN_CATEGORIES);
            }

            if (ConfigurationManager.HasEntryDefined(filename, COMMIT_VIEW_AS_A_TREE))
            {
                result.CommitViewAsATree = ConfigurationManager.GetBool(
                    filename, COMMIT_VIEW_AS_A_TREE);
            }

            if (ConfigurationManager.HasEntryDefined(filename, SHOW_HIDDEN_CHANGED_ITEMS_KEY))
            {
                result.ShowHiddenChangedItems = ConfigurationManager.GetBool(
                    filename, SHOW_HIDDEN_CHANGED_ITEMS_KEY);
            }

            if (ConfigurationManager.HasEntryDefined(filename, SHOW_IGNORED_ITEMS_KEY))
            {
                result.ShowIgnoredItems = ConfigurationManager.GetBool(
                    filename, SHOW_IGNORED_ITEMS_KEY);
            }

            if (ConfigurationManager.HasEntryDefined(filename, SHOW_CLOAKED_ITEMS_KEY))
            {
                result.ShowCloakedItems = ConfigurationManager.GetBool(
                    filename, SHOW_CLOAKED_ITEMS_KEY);
            }

            if (ConfigurationManager.HasEntryDefined(filename, COMMENTS_HISTORY_SIZE))
            {
                result.CommentsHistorySize = ConfigurationManager.GetInt(
                    filename, COMMENTS_HISTORY_SIZE);
            }

            // Unlike the if-blocks, this always assigns. When the key is absent the value comes
            // from GuiClientConfigData, and the lambdas ensure that source is consulted only in
            // that case.
            result.HeaderCommentMode = LoadOrMigratePreference<string>(filename,
                HEADER_COMMENT_MODE,
                () => ConfigurationManager.GetEntry(filename, HEADER_COMMENT_MODE),
                () => GetGuiClientConfigData().HeaderCommentMode);

            result.HeaderCommentStr = LoadOrMigratePreference<string>(filename,
                HEADER_COMMENT_STRING,
                () => ConfigurationManager.GetEntry(filename, HEADER_COMMENT_STRING),
                () => GetGuiClientConfigData().HeaderCommentStr);

            if (ConfigurationManager.HasEntryDefined(filename, ANNOTATE_METADATA_FIELDS))
            {
                result.AnnotateMetadataFields = ConfigurationManager.GetInt(
                    filename, ANNOTATE_METADATA_FIELDS);
            }

            if (ConfigurationManager.HasEntryDefined(filename, ANNOTATE_BRANCH_NAME_MODE))
            {
                result.AnnotateBranchNameMode = ConfigurationManager.GetInt(
                    filename, ANNOTATE_BRANCH_NAME_MODE);
            }

            // When this key is absent, the count comes from GuiClientConfigData rather than from
            // DEFAULT_RECENT_WORKSPACES_COUNT.
            result.RecentWorkspacesCount = LoadOrMigratePreference<int>(filename,
                RECENT_WORKSPACES_COUNT,
                () => ConfigurationManager.GetInt(filename, RECENT_WORKSPACES_COUNT),
                () => GetGuiClientConfigData().RecentWorkspacesCount);

            if (ConfigurationManager.HasEntryDefined(filename, WORKSPACE_EXPLORER_AUTO_REFRESH))
            {
                result.WorkspaceExplorerAutoRefresh = ConfigurationManager.GetBool(
                    filename, WORKSPACE_EXPLORER_AUTO_REFRESH);
            }

            if (ConfigurationManager.HasEntryDefined(filename, DISABLE_ALL_HELP))
            {
                result.DisableAllHelp = ConfigurationManager.GetBool(
                    filename, DISABLE_ALL_HELP);
            }

            if (ConfigurationManager.HasEntryDefined(filename, SIGN_IN_SSO_ENABLED))
            {
                result.SignInSsoEnabled = ConfigurationManager.GetBool(
                    filename, SIGN_IN_SSO_ENABLED);
            }

            if (ConfigurationManager.HasEntryDefined(filename, MERGE_REQUEST_ENABLED))
            {
                result.MergeRequestEnabled = ConfigurationManager.GetBool(
                    filename, MERGE_REQUEST_ENABLED);
            }

            if (ConfigurationManager.HasEntryDefined(filename, DISPLAY_DISPATCHER_EXCEPTIONS))
            {
                result.DisplayDispatcherExceptions = ConfigurationManager.GetBool(
                    filename, DISPLAY_DISPATCHER_EXCEPTIONS);
            }

            // Reads the ShowShowLaunchPlasticOrGluonWindow key text, the same constant
            // SaveConfigData writes.
            if (ConfigurationManager.HasEntryDefined(
                    filename, SHOULD_SHOW_LAUNCH_PLASTIC_OR_GLUON_WINDOW))
            {
                result.ShouldShowLaunchPlasticOrGluonWindow = ConfigurationManager.GetBool(
                    filename, SHOULD_SHOW_LAUNCH_PLASTIC_OR_GLUON_WINDOW);
            }

            if (ConfigurationManager.HasEntryDefined(filename, BREX_EXPANDED_OPTIONS_PANELS))
            {
                result.BrExExpandedOptionsPanels = ConfigurationManager.GetInt(
                    filename, BREX_EXPANDED_OPTIONS_PANELS);
            }

            if (ConfigurationManager.HasEntryDefined(filename, ZOOM_LEVEL))
            {
                result.ZoomLevel = ConfigurationManager.GetDouble(
                    filename, ZOOM_LEVEL);
            }

            if (ConfigurationManager.HasEntryDefined(filename, SHOW_DELETED_REPOSITORIES))
            {
                result.ShowDeletedRepositories = ConfigurationManager.GetBool(
                    filename, SHOW_DELETED_REPOSITORIES);
            }

            if (ConfigurationManager.HasEntryDefined(filename, SHOW_EMBEDDED_SHELVE_DIFFS))
            {
                result.ShowEmbeddedShelveDiffs = ConfigurationManager.GetBool(
                    filename, SHOW_EMBEDDED_SHELVE_DIFFS);
            }

            if (ConfigurationManager.HasEntryDefined(filename, EMBEDDED_BREX_DIFFS_HEIGHT_PERCENT))
            {
                result.EmbeddedBranchExplorerDiffsHeightPercent = ConfigurationManager.GetDouble(
                    filename, EMBEDDED_BREX_DIFFS_HEIGHT_PERCENT);
            }

            if (ConfigurationManager.HasEntryDefined(filename, EMBEDDED_BRANCHES_VIEW_DIFFS_HEIGHT_PERCENT))
            {
                result.EmbeddedBranchesViewDiffsHeightPercent = ConfigurationManager.GetDouble(
                    filename, EMBEDDED_BRANCHES_VIEW_DIFFS_HEIGHT_PERCENT);
            }

            if (ConfigurationManager.HasEntryDefined(filename, EMBEDDED_CHANGESETS_VIEW_DIFFS_HEIGHT_PERCENT))
            {
                result.EmbeddedChangesetsViewDiffsHeightPercent = ConfigurationManager.GetDouble(
                    filename, EMBEDDED_CHANGESETS_VIEW_DIFFS_HEIGHT_PERCENT);
            }

            if (ConfigurationManager.HasEntryDefined(filename, SHOW_SHELVES_VIEW))
            {
                result.ShowShelvesView = ConfigurationManager.GetBool(
                    filename, SHOW_SHELVES_VIEW);
            }

            if (ConfigurationManager.HasEntryDefined(filename, MERGE_REQUEST_SIDEBAR_EXPANDED))
            {
                result.MergeRequestSidebarExpanded = ConfigurationManager.GetBool(
                    filename, MERGE_REQUEST_SIDEBAR_EXPANDED);
            }

            // Of the four warning flags, only this one falls back to GuiClientConfigData. The
            // other three keep their true default when absent.
            result.ShowEmptyCommentWarning = LoadOrMigratePreference<bool>(filename,
                SHOW_EMPTY_COMMENT_WARNING,
                () => ConfigurationManager.GetBool(filename, SHOW_EMPTY_COMMENT_WARNING),
                () => GetGuiClientConfigData().ShowEmptyCommentWarning);

            if (ConfigurationManager.HasEntryDefined(filename, SHOW_EMPTY_SHELVE_COMMENT_WARNING))
            {
                result.ShowEmptyShelveCommentWarning = ConfigurationManager.GetBool(
                    filename, SHOW_EMPTY_SHELVE_COMMENT_WARNING);
            }

            if (ConfigurationManager.HasEntryDefined(filename, SHOW_EXECUTE_QUERY_CLEARS_FILTER_WARNING))
            {
                result.ShowExecuteQueryClearsFilterWarning = ConfigurationManager.GetBool(
                    filename, SHOW_EXECUTE_QUERY_CLEARS_FILTER_WARNING);
            }

            if (ConfigurationManager.HasEntryDefined(filename, SHOW_APPLY_DATE_FILTER_CLEARS_QUERY_WARNING))
            {
                result.ShowApplyDateFilterClearsQueryWarning = ConfigurationManager.GetBool(
                    filename, SHOW_APPLY_DATE_FILTER_CLEARS_QUERY_WARNING);
            }

            if (ConfigurationManager.HasEntryDefined(filename, LAST_USED_CLOUD_DRIVE_PROJECT))
            {
                result.LastUsedCloudDriveProject = ConfigurationManager.GetEntry(
                    filename, LAST_USED_CLOUD_DRIVE_PROJECT);
            }

            if (ConfigurationManager.HasEntryDefined(filename, LAST_USED_CLOUD_DRIVE_SERVER))
            {
                result.LastUsedCloudDriveServer = ConfigurationManager.GetEntry(
                    filename, LAST_USED_CLOUD_DRIVE_SERVER);
            }

            result.ComparisonMethod = LoadOrMigratePreference<string>(filename,
                COMPARISON_METHOD,
                () => ConfigurationManager.GetEntry(filename, COMPARISON_METHOD),
                () => GetGuiClientConfigData().ComparisonMethod);

            result.ResultEncoding = LoadOrMigratePreference<string>(filename,
                RESULT_ENCODING,
                () => ConfigurationManager.GetEntry(filename, RESULT_ENCODING),
                () => GetGuiClientConfigData().ResultEncoding);

            result.Encoding = LoadOrMigratePreference<string>(filename,
                ENCODING,
                () => ConfigurationManager.GetEntry(filename, ENCODING),
                () => GetGuiClientConfigData().Encoding);

            // Unlike the other fallbacks, this one does not consult GuiClientConfigData: an absent
            // key yields an empty string.
            result.TextEditorFontFamily = LoadOrMigratePreference<string>(filename,
                TEXT_EDITOR_FONT_FAMILY,
                () => ConfigurationManager.GetEntry(filename, TEXT_EDITOR_FONT_FAMILY),
                () => string.Empty);

            result.MergeResolutionType = LoadOrMigratePreference<string>(filename,
                MERGE_RESOLUTION_TYPE,
                () => ConfigurationManager.GetEntry(filename, MERGE_RESOLUTION_TYPE),
                () => GetGuiClientConfigData().MergeResolutionType);

            // The field name, the key and the GuiClientConfigData property differ, so all three
            // must be changed together if any is renamed.
            result.CloseMergeAndOpenPendingChanges = LoadOrMigratePreference<bool>(filename,
                CLOSE_VIEW_SHOW_PENDING_CHANGES_AFTER_MERGE,
                () => ConfigurationManager.GetBool(filename, CLOSE_VIEW_SHOW_PENDING_CHANGES_AFTER_MERGE),
                () => GetGuiClientConfigData().CloseViewAndShowPendingChangesAfterMerge);

            result.ErrorPendingChangesOnSwitch = LoadOrMigratePreference<bool>(filename,
                ERROR_PENDING_CHANGES_ON_SWITCH,
                () => ConfigurationManager.GetBool(filename, ERROR_PENDING_CHANGES_ON_SWITCH),
                () => GetGuiClientConfigData().ErrorPendingChangesOnSwitch);

            result.WarnMergeWithChangedItems = LoadOrMigratePreference<bool>(filename,
                WARN_MERGE_WITH_CHANGED_ITEMS,
                () => ConfigurationManager.GetBool(filename, WARN_MERGE_WITH_CHANGED_ITEMS),
                () => GetGuiClientConfigData().WarnMergeWithChangedItems);

            if (ConfigurationManager.HasEntryDefined(filename, EDITOR_OPTIONS_CONVERT_TABS_TO_SPACES))
            {
                result.EditorOptionsConvertTabsToSpaces = ConfigurationManager.GetBool(
                    filename, EDITOR_OPTIONS_CONVERT_TABS_TO_SPACES);
            }

            if (ConfigurationManager.HasEntryDefined(filename, EDITOR_OPTIONS_SHOW_WHITESPACES))
            {
                result.EditorOptionsShowWhiteSpaces = ConfigurationManager.GetBool(
                    filename, EDITOR_OPTIONS_SHOW_WHITESPACES);
            }

            if (ConfigurationManager.HasEntryDefined(filename, EDITOR_OPTIONS_SHOW_EOL))
            {
                result.EditorOptionsShowEOL = ConfigurationManager.GetBool(
                    filename, EDITOR_OPTIONS_SHOW_EOL);
            }

            if (ConfigurationManager.HasEntryDefined(filename, EDITOR_OPTIONS_TAB_SIZE))
            {
                result.EditorOptionsTabSize = ConfigurationManager.GetInt(
                    filename, EDITOR_OPTIONS_TAB_SIZE);
            }

            if (ConfigurationManager.HasEntryDefined(filename, EDITOR_OPTIONS_COLUMN_GUIDES))
            {
                // FromString skips non-numeric pieces, so a partly malformed entry still loads the
                // valid guides.
                result.EditorOptionsColumnGuides = ColumnGuidesConverter.FromString(
                    ConfigurationManager.GetEntry(filename, EDITOR_OPTIONS_COLUMN_GUIDES));
            }

            if (ConfigurationManager.HasEntryDefined(filename, SHELVING_UNDO_BEHAVIOR))
            {
                // Enum.Parse with ignoreCase true accepts a member name in any case, such as "ask"
                // for Ask, and also numeric text. Text that matches no member throws an
                // ArgumentException, which nothing here catches, so the whole Load stops.
                result.ShelvingUndoBehavior = (UndoShelveBehavior)Enum.Parse(
                    typeof(UndoShelveBehavior),
                    ConfigurationManager.GetEntry(filename, SHELVING_UNDO_BEHAVIOR),
                    true);
            }

            if (ConfigurationManager.HasEntryDefined(filename, BRANCHES_VIEW_AS_A_TREE))
            {
                result.BranchesViewAsATree = ConfigurationManager.GetBool(
                    filename, BRANCHES_VIEW_AS_A_TREE);
            }

            if (ConfigurationManager.HasEntryDefined(filename, SHOW_ENABLE_SWITCH_AND_SHELVE_DIALOG))
            {
                result.ShowEnableSwitchAndShelveDialog = ConfigurationManager.GetBool(
                    filename, SHOW_ENABLE_SWITCH_AND_SHELVE_DIALOG);
            }

            if (ConfigurationManager.HasEntryDefined(filename, ASK_FOR_CONFIRMATION_TO_DISCARD_SHELVE))
            {
                result.AskForConfirmationToDiscardShelve = ConfigurationManager.GetBool(
                    filename, ASK_FOR_CONFIRMATION_TO_DISCARD_SHELVE);
            }

            if (ConfigurationManager.HasEntryDefined(filename, ASK_FOR_CONFIRMATION_TO_HIDE_BRANCH))
            {
                result.AskForConfirmationToHideBranch = ConfigurationManager.GetBool(
                    filename, ASK_FOR_CONFIRMATION_TO_HIDE_BRANCH);
            }

            if (ConfigurationManager.HasEntryDefined(filename, NEW_CODE_REVIEW_BEHAVIOR))
            {
                // Parsed with the same rules as ShelvingUndoBehavior, and an unknown name throws
                // in the same way.
                result.NewCodeReviewBehavior = (NewCodeReviewBehavior)Enum.Parse(
                    typeof(NewCodeReviewBehavior),
                    ConfigurationManager.GetEntry(filename, NEW_CODE_REVIEW_BEHAVIOR),
                    true);
            }

            if (ConfigurationManager.HasEntryDefined(filename, SHOW_CLOUD_DRIVE_WELCOME_VIEW))
            {
                result.ShowCloudDriveWelcomeView = ConfigurationManager.GetBool(
                    filename, SHOW_CLOUD_DRIVE_WELCOME_VIEW);
            }

            // The HandleMetaFiles key wins. RenameMetaFiles is used only when that key is absent,
            // and if neither exists the default true stays.
            if (ConfigurationManager.HasEntryDefined(filename, HANDLE_META_FILES))
            {
                result.HandleMetaFiles = ConfigurationManager.GetBool(
                    filename, HANDLE_META_FILES);
            }
            // keeping the old one for backwards-compatibility
            else if (ConfigurationManager.HasEntryDefined(filename, RENAME_META_FILES))
            {
                result.HandleMetaFiles = ConfigurationManager.GetBool(
                    filename, RENAME_META_FILES);
            }

            return result;
        }

        /// <summary>
        /// Normalizes the value from the first file that defines CloudOrganization, checking
        /// configFile before alternativeConfigFile. When neither defines it, the result is an empty
        /// string and no normalization runs.
        /// </summary>
        static string GetDefaultCloudServer(
            string configFile, string alternativeConfigFile)
        {
            if (ConfigurationManager.HasEntryDefined(configFile, CLOUD_ORGANIZATION_KEY))
            {
                return GetDefaultCloudServerBackwardsCompatibility(
                    ConfigurationManager.GetEntry(configFile, CLOUD_ORGANIZATION_KEY));
            }

            if (ConfigurationManager.HasEntryDefined(alternativeConfigFile, CLOUD_ORGANIZATION_KEY))
            {
                return GetDefaultCloudServerBackwardsCompatibility(
                    ConfigurationManager.GetEntry(alternativeConfigFile, CLOUD_ORGANIZATION_KEY));
            }

            return string.Empty;
        }

        /// <summary>
        /// Compares the whole argument exactly and case-sensitively. "plasticgui.conf" maps to
        /// "unitygui.conf", and anything else, including "unitygui.conf" or a longer path ending in
        /// plasticgui.conf, maps to "plasticgui.conf".
        /// </summary>
        static string GetAlternativeConfigFileForCloudOrganization(string configFile)
        {
            return configFile == "plasticgui.conf" ?
                "unitygui.conf" : "plasticgui.conf";
        }

        static string GetDefaultCloudServerBackwardsCompatibility(string defaultCloudServer)
        {
            if (defaultCloudServer.IndexOf('@') > 0)
                return defaultCloudServer;

            return Codice.CM.Common.CloudServer.BuildFullyQualifiedName(
                defaultCloudServer,
                Codice.Client.Common.CmConnection.Get().GetWebRestApiInstance().GetDefaultCloudAlias());
        }

        /// <summary>
        /// Writes the fields back under the same keys LoadConfigData reads. Bools are converted
        /// with GetBoolStr or ToString, numbers with ToString, enums by name, and column guides
        /// through ColumnGuidesConverter.
        /// </summary>
        static void SaveConfigData(string configFile, PlasticGuiConfigData data)
        {
            // DefaultCloudServer is written only to configFile, never to the alternative file.
            // Once this file holds the key, Load takes it from here before looking elsewhere.
            ConfigurationManager.SetEntry(configFile, CLOUD_ORGANIZATION_KEY, data.DefaultCloudServer);
            ConfigurationManager.SetEntry(configFile, CURRENT_WORKSPACE_KEY, data.CurrentWorkspace);
            // Uses the property getter, so an unset root is written as the computed standard path.
            ConfigurationManager.SetEntry(configFile, DEFAULT_WORKSPACE_ROOT_KEY, data.DefaultWorkspaceRoot);
            ConfigurationManager.SetEntry(configFile, LAST_USED_REPOSITORY_KEY, data.LastUsedRepository);
            ConfigurationManager.SetEntry(configFile, LAST_USED_REP_SERVER_KEY, data.LastUsedRepServer);

            ConfigurationManager.SetEntry(configFile, COMMIT_MOVED_ALLOWED_CHANGES_PER_UNIT,
                data.AllowedChangesPerUnit.ToString());
            ConfigurationManager.SetEntry(configFile, COMMIT_CALCULATE_MANUALLY_MOVED_KEY,
                GetBoolStr(data.CommitCalculateManuallyMoved));
            ConfigurationManager.SetEntry(configFile, COMMIT_MOVED_BIN_ONLY_SAME_EXTENSION_KEY,
                GetBoolStr(data.CommitMovedBinOnlySameExtension));
            ConfigurationManager.SetEntry(configFile, COMMIT_MOVED_TXT_ONLY_SAME_EXTENSION_KEY,
                GetBoolStr(data.CommitMovedTxtOnlySameExtension));
            ConfigurationManager.SetEntry(configFile, COMMIT_MOVED_PREFER_SAME_NAME_MATCH_KEY,
                GetBoolStr(data.CommitMovedPreferSameNameMatch));

            ConfigurationManager.SetEntry(configFile, COMMIT_SHOW_CHANGED_KEY,
                GetBoolStr(data.CommitShowChanged));
            ConfigurationManager.SetEntry(configFile, COMMIT_SHOW_CHECKOUTS_KEY,
                GetBoolStr(data.CommitShowCheckouts));
            ConfigurationManager.SetEntry(configFile, COMMIT_SHOW_DELETE_KEY,
                GetBoolStr(data.CommitShowDeleted));
            ConfigurationManager.SetEntry(configFile, COMMIT_SHOW_PRIVATES_KEY,
                GetBoolStr(data.CommitShowPrivates));
            ConfigurationManager.SetEntry(configFile, COMMIT_AUTO_REFRESH,
                GetBoolStr(data.CommitAutoRefresh));
            ConfigurationManager.SetEntry(configFile, COMMIT_ALWAYS_SELECT_PRIVATE_FILES,
                GetBoolStr(data.CommitAlwaysSelectPrivateFiles));
            ConfigurationManager.SetEntry(configFile, COMMIT_USE_CHANGELISTS,
                GetBoolStr(data.CommitUseChangeLists));
            ConfigurationManager.SetEntry(configFile, COMMIT_GROUP_IN_CATEGORIES,
                GetBoolStr(data.CommitGroupInCategories));
            ConfigurationManager.SetEntry(configFile, COMMIT_VIEW_AS_A_TREE,
                GetBoolStr(data.CommitViewAsATree));

            ConfigurationManager.SetEntry(configFile, SHOW_HIDDEN_CHANGED_ITEMS_KEY,
                GetBoolStr(data.ShowHiddenChangedItems));
            ConfigurationManager.SetEntry(configFile, SHOW_IGNORED_ITEMS_KEY,
                GetBoolStr(data.ShowIgnoredItems));
            ConfigurationManager.SetEntry(configFile, SHOW_CLOAKED_ITEMS_KEY,
                GetBoolStr(data.ShowCloakedItems));
            ConfigurationManager.SetEntry(configFile, COMMENTS_HISTORY_SIZE,
                data.CommentsHistorySize.ToString());
            // Strings are written as they are. Once a value that falls back to GuiClientConfigData
            // is written here, later loads read the local key instead.
            ConfigurationManager.SetEntry(configFile, HEADER_COMMENT_MODE, data.HeaderCommentMode);
            ConfigurationManager.SetEntry(configFile, HEADER_COMMENT_STRING, data.HeaderCommentStr);

            ConfigurationManager.SetEntry(configFile, ANNOTATE_METADATA_FIELDS,
                data.AnnotateMetadataFields.ToString());
            ConfigurationManager.SetEntry(configFile, ANNOTATE_BRANCH_NAME_MODE,
                data.AnnotateBranchNameMode.ToString());

            ConfigurationManager.SetEntry(configFile, RECENT_WORKSPACES_COUNT,
                data.RecentWorkspacesCount.ToString());

            ConfigurationManager.SetEntry(configFile, WORKSPACE_EXPLORER_AUTO_REFRESH,
                GetBoolStr(data.WorkspaceExplorerAutoRefresh));

            // bool.ToString and GetBoolStr produce the same "True"/"False" text, so either form
            // loads the same way.
            ConfigurationManager.SetEntry(configFile, DISABLE_ALL_HELP,
                data.DisableAllHelp.ToString());

            ConfigurationManager.SetEntry(configFile, SHOULD_SHOW_LAUNCH_PLASTIC_OR_GLUON_WINDOW,
                GetBoolStr(data.ShouldShowLaunchPlasticOrGluonWindow));

            ConfigurationManager.SetEntry(configFile, MERGE_REQUEST_ENABLED,
                GetBoolStr(data.MergeRequestEnabled));

            // With a false value and no existing key, nothing is added. Once the key exists it is
            // rewritten on every save, including when the value is false.
            if (data.DisplayDispatcherExceptions ||
                ConfigurationManager.HasEntryDefined(configFile, DISPLAY_DISPATCHER_EXCEPTIONS))
            {
                ConfigurationManager.SetEntry(configFile, DISPLAY_DISPATCHER_EXCEPTIONS,
                    GetBoolStr(data.DisplayDispatcherExceptions));
            }

            ConfigurationManager.SetEntry(configFile, COMPARISON_METHOD, data.ComparisonMethod);
            ConfigurationManager.SetEntry(configFile, RESULT_ENCODING, data.ResultEncoding);
            ConfigurationManager.SetEntry(configFile, ENCODING, data.Encoding);
            ConfigurationManager.SetEntry(configFile, TEXT_EDITOR_FONT_FAMILY, data.TextEditorFontFamily);
            ConfigurationManager.SetEntry(configFile, MERGE_RESOLUTION_TYPE, data.MergeResolutionType);
            ConfigurationManager.SetEntry(configFile, CLOSE_VIEW_SHOW_PENDING_CHANGES_AFTER_MERGE,
                GetBoolStr(data.CloseMergeAndOpenPendingChanges));
            ConfigurationManager.SetEntry(configFile, ERROR_PENDING_CHANGES_ON_SWITCH,
                GetBoolStr(data.ErrorPendingChangesOnSwitch));
            ConfigurationManager.SetEntry(configFile, WARN_MERGE_WITH_CHANGED_ITEMS,
                GetBoolStr(data.WarnMergeWithChangedItems));

            ConfigurationManager.SetEntry(configFile, BREX_EXPANDED_OPTIONS_PANELS,
                data.BrExExpandedOptionsPanels.ToString());

            ConfigurationManager.SetEntry(configFile, SHOW_EMPTY_COMMENT_WARNING,
                GetBoolStr(data.ShowEmptyCommentWarning));
            ConfigurationManager.SetEntry(configFile, SHOW_EMPTY_SHELVE_COMMENT_WARNING,
                GetBoolStr(data.ShowEmptyShelveCommentWarning));
            ConfigurationManager.SetEntry(configFile, SHOW_EXECUTE_QUERY_CLEARS_FILTER_WARNING,
                GetBoolStr(data.ShowExecuteQueryClearsFilterWarning));

            ConfigurationManager.SetEntry(configFile, SHOW_APPLY_DATE_FILTER_CLEARS_QUERY_WARNING,
                GetBoolStr(data.ShowApplyDateFilterClearsQueryWarning));

            // Written with double.ToString and read back with GetDouble, like the other double
            // preferences.
            ConfigurationManager.SetEntry(configFile, ZOOM_LEVEL, data.ZoomLevel.ToString());

            ConfigurationManager.SetEntry(configFile, EDITOR_OPTIONS_CONVERT_TABS_TO_SPACES,
                data.EditorOptionsConvertTabsToSpaces.ToString());
            ConfigurationManager.SetEntry(configFile, EDITOR_OPTIONS_SHOW_WHITESPACES,
                data.EditorOptionsShowWhiteSpaces.ToString());
            ConfigurationManager.SetEntry(configFile, EDITOR_OPTIONS_SHOW_EOL,
                data.EditorOptionsShowEOL.ToString());
            ConfigurationManager.SetEntry(configFile, EDITOR_OPTIONS_TAB_SIZE,
                data.EditorOptionsTabSize.ToString());
            // Null or empty guides become an empty string, which FromString turns back into an
            // empty list.
            ConfigurationManager.SetEntry(configFile, EDITOR_OPTIONS_COLUMN_GUIDES,
                ColumnGuidesConverter.ToString(data.EditorOptionsColumnGuides));

            ConfigurationManager.SetEntry(configFile, SHOW_DELETED_REPOSITORIES,
                GetBoolStr(data.ShowDeletedRepositories));
            ConfigurationManager.SetEntry(configFile, SHOW_EMBEDDED_SHELVE_DIFFS,
                GetBoolStr(data.ShowEmbeddedShelveDiffs));
            ConfigurationManager.SetEntry(configFile, EMBEDDED_BREX_DIFFS_HEIGHT_PERCENT,
                data.EmbeddedBranchExplorerDiffsHeightPercent.ToString());
            ConfigurationManager.SetEntry(configFile, EMBEDDED_BRANCHES_VIEW_DIFFS_HEIGHT_PERCENT,
                data.EmbeddedBranchesViewDiffsHeightPercent.ToString());
            ConfigurationManager.SetEntry(configFile, EMBEDDED_CHANGESETS_VIEW_DIFFS_HEIGHT_PERCENT,
                data.EmbeddedChangesetsViewDiffsHeightPercent.ToString());

            // Written as the enum member name, the form the case-insensitive Enum.Parse on load
            // expects.
            ConfigurationManager.SetEntry(configFile, SHELVING_UNDO_BEHAVIOR,
                data.ShelvingUndoBehavior.ToString());

            ConfigurationManager.SetEntry(configFile, SHOW_SHELVES_VIEW, GetBoolStr(data.ShowShelvesView));

            ConfigurationManager.SetEntry(configFile, MERGE_REQUEST_SIDEBAR_EXPANDED,
                GetBoolStr(data.MergeRequestSidebarExpanded));

            ConfigurationManager.SetEntry(configFile, BRANCHES_VIEW_AS_A_TREE,
                GetBoolStr(data.BranchesViewAsATree));

            ConfigurationManager.SetEntry(configFile, SHOW_ENABLE_SWITCH_AND_SHELVE_DIALOG,
                GetBoolStr(data.ShowEnableSwitchAndShelveDialog));

            ConfigurationManager.SetEntry(configFile, ASK_FOR_CONFIRMATION_TO_DISCARD_SHELVE,
                GetBoolStr(data.AskForConfirmationToDiscardShelve));

            ConfigurationManager.SetEntry(configFile, ASK_FOR_CONFIRMATION_TO_HIDE_BRANCH,
                GetBoolStr(data.AskForConfirmationToHideBranch));

            ConfigurationManager.SetEntry(configFile, NEW_CODE_REVIEW_BEHAVIOR,
                data.NewCodeReviewBehavior.ToString());

            ConfigurationManager.SetEntry(configFile, LAST_USED_CLOUD_DRIVE_PROJECT,
                data.LastUsedCloudDriveProject);

            ConfigurationManager.SetEntry(configFile, LAST_USED_CLOUD_DRIVE_SERVER,
                data.LastUsedCloudDriveServer);

            ConfigurationManager.SetEntry(configFile, SHOW_CLOUD_DRIVE_WELCOME_VIEW,
                GetBoolStr(data.ShowCloudDriveWelcomeView));

            // Only the HandleMetaFiles key is written. Any RenameMetaFiles entry stays in the
            // file, but it is ignored on load once HandleMetaFiles is present.
            ConfigurationManager.SetEntry(configFile, HANDLE_META_FILES,
                GetBoolStr(data.HandleMetaFiles));
        }

        /// <summary>
        /// Returns immediately unless debug logging is enabled, so no formatting work is done
        /// otherwise. It writes a header with the action and file, then one key -&gt; value line
        /// per logged preference, labeled by its config key. Only the location strings, the commit
        /// and visibility flags, the comment history size and BranchesViewAsATree are included.
        /// </summary>
        static void LogData(string action, string fileName, PlasticGuiConfigData data)
        {
            if (!mLog.IsDebugEnabled())
                return;

            mLog.DebugFormat("Action: {0}, File: {1}", action, fileName);

            mLog.Debug("GuiClientConfigData:");

            LogPreference(CLOUD_ORGANIZATION_KEY, data.DefaultCloudServer);
            LogPreference(CURRENT_WORKSPACE_KEY, data.CurrentWorkspace);
            // Reads the property, so the logged root is the computed one when none was set.
            LogPreference(DEFAULT_WORKSPACE_ROOT_KEY, data.DefaultWorkspaceRoot);
            LogPreference(LAST_USED_REPOSITORY_KEY, data.LastUsedRepository);
            LogPreference(LAST_USED_REP_SERVER_KEY, data.LastUsedRepServer);

            LogPreference(COMMIT_CALCULATE_MANUALLY_MOVED_KEY, data.CommitCalculateManuallyMoved);
            LogPreference(COMMIT_MOVED_BIN_ONLY_SAME_EXTENSION_KEY, data.CommitMovedBinOnlySameExtension);
            LogPreference(COMMIT_MOVED_TXT_ONLY_SAME_EXTENSION_KEY, data.CommitMovedTxtOnlySameExtension);
            LogPreference(COMMIT_MOVED_PREFER_SAME_NAME_MATCH_KEY, data.CommitMovedPreferSameNameMatch);

            LogPreference(COMMIT_SHOW_CHANGED_KEY, data.CommitShowChanged);
            LogPreference(COMMIT_SHOW_CHECKOUTS_KEY, data.CommitShowCheckouts);
            LogPreference(COMMIT_SHOW_DELETE_KEY, data.CommitShowDeleted);
            LogPreference(COMMIT_SHOW_PRIVATES_KEY, data.CommitShowPrivates);
            LogPreference(COMMIT_USE_CHANGELISTS, data.CommitUseChangeLists);
            LogPreference(COMMIT_GROUP_IN_CATEGORIES, data.CommitGroupInCategories);
            LogPreference(COMMIT_VIEW_AS_A_TREE, data.CommitViewAsATree);

            LogPreference(SHOW_HIDDEN_CHANGED_ITEMS_KEY, data.ShowHiddenChangedItems);
            LogPreference(SHOW_IGNORED_ITEMS_KEY, data.ShowIgnoredItems);
            LogPreference(SHOW_CLOAKED_ITEMS_KEY, data.ShowCloakedItems);
            LogPreference(COMMENTS_HISTORY_SIZE, data.CommentsHistorySize.ToString());

            LogPreference(BRANCHES_VIEW_AS_A_TREE, data.BranchesViewAsATree);
        }

        /// <summary>
        /// Formats the bool as "True" or "False" and hands it to the string overload.
        /// </summary>
        static void LogPreference(string key, bool value)
        {
            LogPreference(key, value.ToString());
        }

        static void LogPreference(string key, string value)
        {
            // Each preference becomes one debug line, such as "CommitShowChanged -> True".
            mLog.DebugFormat("{0} -> {1}", key, value);
        }

        /// <summary>
        /// Convert.ToString(bool) returns "True" or "False". Routing the boolean writes through
        /// this helper keeps their stored text in one form.
        /// </summary>
        static string GetBoolStr(bool flag)
        {
            return Convert.ToString(flag);
        }

        /// <summary>
        /// Returns getPreferenceValue() when fileName defines preferenceName, and otherwise
        /// getMigratedPreferenceValue(). Exactly one delegate runs, so the fallback source is read
        /// only for absent keys. The result always replaces the field, so any default set
        /// beforehand does not survive for these preferences.
        /// </summary>
        static T LoadOrMigratePreference<T>(
            string fileName,
            string preferenceName,
            Func<T> getPreferenceValue,
            Func<T> getMigratedPreferenceValue)
        {
            if (ConfigurationManager.HasEntryDefined(fileName, preferenceName))
            {
                return getPreferenceValue();
            }

            return getMigratedPreferenceValue();
        }

        /// <summary>
        /// Returns the loaded GuiClientConfig configuration when guiclient.conf exists at its
        /// configured location, and otherwise a new GuiClientConfigData with that type's own
        /// defaults. It runs once for each absent fallback key and checks the file each time.
        /// </summary>
        static GuiClientConfigData GetGuiClientConfigData()
        {
            if (File.Exists(ConfigFileLocation.GetConfigFilePath("guiclient.conf")))
                return GuiClientConfig.Get().Configuration;

            return new GuiClientConfigData();
        }

        /// <summary>
        /// A single static logger shared by all members. It is named GuiClientConfigData rather
        /// than after this class, so log filters must use that string.
        /// </summary>
        static readonly ILog mLog = LogManager.GetLogger("GuiClientConfigData");
    }
}
