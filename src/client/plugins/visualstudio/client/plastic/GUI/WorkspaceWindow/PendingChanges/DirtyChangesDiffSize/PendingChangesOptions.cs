/*
 * Holds the pending changes view settings and moves them between memory and two configuration
 * stores: the GUI configuration (PlasticGuiConfig) and the client configuration (ClientConfig),
 * which holds only the file-content check. GetWorkspaceStatusOptions turns GUI config switches
 * into a WorkspaceStatusOptions flag set, and SavePreferences turns the flags back into switches
 * using IsActivated. GetMovedMatchingOptions copies the moved-item matching settings.
 * LoadPendingChangesOptions reads both stores, SavePreferences writes and saves both, and
 * AreSameOptions compares two snapshots field by field. One static logger is shared by the load,
 * save and log paths.
 */
using Codice.Client.Commands;
using Codice.Client.Common;
using Codice.LogWrapper;

namespace PlasticGui.WorkspaceWindow.PendingChanges
{
    /// <summary>
    /// The getters expose the fields as they are, so values change only through the constructors or
    /// LoadPendingChangesOptions.
    /// </summary>
    public class PendingChangesOptions
    {
        public WorkspaceStatusOptions WorkspaceStatusOptions { get { return mWorkspaceStatusOptions; } }
        public MovedMatchingOptions MovedMatchingOptions { get { return mMovedMatchingOptions; } }
        public bool UseChangeLists { get { return mbUseChangeLists; } }
        public bool GroupInCategories { get { return mbGroupInCategories; } }
        public bool ViewAsATree { get { return mbViewAsATree; } }
        public bool AutoRefresh { get { return mbAutoRefresh; } }
        public bool AlwaysSelectPrivateFiles { get { return mbAlwaysSelectPrivateFiles; } }
        public bool CheckFileContentForChanged { get { return mbCheckFileContentForChanged; } }

        /// <summary>
        /// Leaves every field at its default value (zero flags, false switches) until
        /// LoadPendingChangesOptions fills it from configuration.
        /// </summary>
        public PendingChangesOptions()
        {
        }

        /// <summary>
        /// Takes every value as given without reading configuration, so an instance can be built
        /// from edited values and then passed to AreSameOptions or saved.
        /// </summary>
        public PendingChangesOptions(
            WorkspaceStatusOptions wkStatusOptions,
            MovedMatchingOptions matchingOptions,
            bool useChangeLists,
            bool groupInCategories,
            bool viewAsATree,
            bool bAutoRefresh,
            bool bAlwaysSelectPrivateFiles,
            bool bCheckFileContentForChanged)
        {
            mWorkspaceStatusOptions = wkStatusOptions;
            mMovedMatchingOptions = matchingOptions;
            mbUseChangeLists = useChangeLists;
            mbGroupInCategories = groupInCategories;
            mbViewAsATree = viewAsATree;
            mbAutoRefresh = bAutoRefresh;
            mbAlwaysSelectPrivateFiles = bAlwaysSelectPrivateFiles;
            mbCheckFileContentForChanged = bCheckFileContentForChanged;
        }

        /// <summary>
        /// Starts from None and ORs in a flag for each GUI config switch that is on. One switch can
        /// set several flags: CommitShowCheckouts adds FindCheckouts, FindReplaced and FindCopied.
        /// For example, if only CommitShowChanged and CommitShowPrivates are on, the result is
        /// FindChanged | FindPrivates.
        /// </summary>
        public static WorkspaceStatusOptions GetWorkspaceStatusOptions()
        {
            mLog.Debug("Load pending changes view preferences");

            WorkspaceStatusOptions result = WorkspaceStatusOptions.None;

            if (PlasticGuiConfig.Get().Configuration.CommitShowCheckouts)
            {
                result |= WorkspaceStatusOptions.FindCheckouts;
                result |= WorkspaceStatusOptions.FindReplaced;
                result |= WorkspaceStatusOptions.FindCopied;
            }

            if (PlasticGuiConfig.Get().Configuration.CommitShowChanged)
            {
                result |= WorkspaceStatusOptions.FindChanged;
            }

            if (PlasticGuiConfig.Get().Configuration.CommitShowPrivates)
            {
                result |= WorkspaceStatusOptions.FindPrivates;
            }

            if (PlasticGuiConfig.Get().Configuration.CommitShowDeleted)
            {
                result |= WorkspaceStatusOptions.FindLocallyDeleted;
            }

            if (PlasticGuiConfig.Get().Configuration.ShowIgnoredItems)
            {
                result |= WorkspaceStatusOptions.ShowIgnoredItems;
            }

            if (PlasticGuiConfig.Get().Configuration.ShowCloakedItems)
            {
                result |= WorkspaceStatusOptions.ShowCloakedItems;
            }

            if (PlasticGuiConfig.Get().Configuration.ShowHiddenChangedItems)
            {
                result |= WorkspaceStatusOptions.ShowChangedHiddenItems;
            }

            if (PlasticGuiConfig.Get().Configuration.CommitCalculateManuallyMoved)
            {
                result |= WorkspaceStatusOptions.CalculateLocalMoves;
            }

            // The grouping switch also feeds the flag set, so the same setting shows up both here
            // and in the separate GroupInCategories field.
            if (PlasticGuiConfig.Get().Configuration.CommitGroupInCategories)
            {
                result |= WorkspaceStatusOptions.SplitModifiedMoved;
            }

            // Writes the result to the debug log only when debug logging is on.
            LogPreferences(result);

            return result;
        }

        /// <summary>
        /// Builds a new object on each call, holding the allowed-changes threshold and the three
        /// matching switches from the GUI config.
        /// </summary>
        public static MovedMatchingOptions GetMovedMatchingOptions()
        {
            MovedMatchingOptions result = new MovedMatchingOptions();
            result.AllowedChangesPerUnit = PlasticGuiConfig.Get().Configuration.AllowedChangesPerUnit;
            result.bBinMatchingOnlySameExtension = PlasticGuiConfig.Get().Configuration.CommitMovedBinOnlySameExtension;
            result.bTxtMatchingOnlySameExtension = PlasticGuiConfig.Get().Configuration.CommitMovedTxtOnlySameExtension;
            result.bPreferSameNameMatch = PlasticGuiConfig.Get().Configuration.CommitMovedPreferSameNameMatch;
            return result;
        }

        /// <summary>
        /// Replaces every field with values from configuration; the flags and matching options come
        /// from the two static builders above.
        /// </summary>
        public void LoadPendingChangesOptions()
        {
            mWorkspaceStatusOptions = GetWorkspaceStatusOptions();
            mMovedMatchingOptions = GetMovedMatchingOptions();

            mbUseChangeLists = PlasticGuiConfig.Get().Configuration.CommitUseChangeLists;
            mbGroupInCategories = PlasticGuiConfig.Get().Configuration.CommitGroupInCategories;
            mbViewAsATree = PlasticGuiConfig.Get().Configuration.CommitViewAsATree;
            mbAutoRefresh = PlasticGuiConfig.Get().Configuration.CommitAutoRefresh;
            mbAlwaysSelectPrivateFiles = PlasticGuiConfig.Get().Configuration.CommitAlwaysSelectPrivateFiles;

            // This one setting is read from the client configuration, not from the GUI
            // configuration.
            mbCheckFileContentForChanged = ClientConfig.Get().CheckFileContentForChanged();
        }

        /// <summary>
        /// Writes each field back to its configuration switch and then saves both stores.
        /// </summary>
        public void SavePreferences()
        {
            mLog.Debug("Going to save pending changes view preferences");

            LogPreferences(mWorkspaceStatusOptions);

            // Values are set on the object returned by Configuration, and Save then persists that
            // object.
            PlasticGuiConfigData config = PlasticGuiConfig.Get().Configuration;

            // Each switch is on only when its flag is set. FindReplaced, FindCopied and
            // SplitModifiedMoved are not read back, and CommitShowCheckouts depends only on
            // FindCheckouts.
            config.CommitShowCheckouts = IsActivated(WorkspaceStatusOptions.FindCheckouts, mWorkspaceStatusOptions);
            config.CommitShowChanged = IsActivated(WorkspaceStatusOptions.FindChanged, mWorkspaceStatusOptions);
            config.CommitShowPrivates = IsActivated(WorkspaceStatusOptions.FindPrivates, mWorkspaceStatusOptions);
            config.CommitShowDeleted = IsActivated(WorkspaceStatusOptions.FindLocallyDeleted, mWorkspaceStatusOptions);
            config.ShowIgnoredItems = IsActivated(WorkspaceStatusOptions.ShowIgnoredItems, mWorkspaceStatusOptions);
            config.ShowCloakedItems = IsActivated(WorkspaceStatusOptions.ShowCloakedItems, mWorkspaceStatusOptions);
            config.ShowHiddenChangedItems = IsActivated(WorkspaceStatusOptions.ShowChangedHiddenItems, mWorkspaceStatusOptions);
            config.CommitCalculateManuallyMoved = IsActivated(WorkspaceStatusOptions.CalculateLocalMoves, mWorkspaceStatusOptions);

            config.CommitUseChangeLists = mbUseChangeLists;
            // The grouping switch is taken from the bool field, not from the SplitModifiedMoved
            // flag.
            config.CommitGroupInCategories = mbGroupInCategories;
            config.CommitViewAsATree = mbViewAsATree;
            config.CommitAutoRefresh = mbAutoRefresh;
            config.CommitAlwaysSelectPrivateFiles = mbAlwaysSelectPrivateFiles;
            config.AllowedChangesPerUnit = mMovedMatchingOptions.AllowedChangesPerUnit;
            config.CommitMovedBinOnlySameExtension = mMovedMatchingOptions.bBinMatchingOnlySameExtension;
            config.CommitMovedTxtOnlySameExtension = mMovedMatchingOptions.bTxtMatchingOnlySameExtension;
            config.CommitMovedPreferSameNameMatch = mMovedMatchingOptions.bPreferSameNameMatch;

            // The client config data is fetched, this one value is changed, and the same object is
            // passed to Save below.
            ClientConfigData clientConfigData = ClientConfig.Get().GetClientConfigData();

            clientConfigData.SetCheckFileContentForChanged(mbCheckFileContentForChanged);

            PlasticGuiConfig.Get().Save();
            ClientConfig.Get().Save(clientConfigData);
        }

        /// <summary>
        /// Returns false at the first field that differs. The flag sets are compared as whole
        /// values, so any single differing bit counts. The moved-matching options are compared
        /// member by member.
        /// </summary>
        public bool AreSameOptions(PendingChangesOptions userOptions)
        {
            if (mWorkspaceStatusOptions != userOptions.mWorkspaceStatusOptions)
                return false;

            if (mMovedMatchingOptions.bBinMatchingOnlySameExtension != userOptions.mMovedMatchingOptions.bBinMatchingOnlySameExtension)
                return false;

            if (mMovedMatchingOptions.bTxtMatchingOnlySameExtension != userOptions.mMovedMatchingOptions.bTxtMatchingOnlySameExtension)
                return false;

            if (mMovedMatchingOptions.bPreferSameNameMatch != userOptions.mMovedMatchingOptions.bPreferSameNameMatch)
                return false;

            if (mMovedMatchingOptions.AllowedChangesPerUnit != userOptions.mMovedMatchingOptions.AllowedChangesPerUnit)
                return false;

            if (mbUseChangeLists != userOptions.UseChangeLists)
                return false;

            if (mbGroupInCategories != userOptions.GroupInCategories)
                return false;

            if (mbViewAsATree != userOptions.ViewAsATree)
                return false;

            if (mbAutoRefresh != userOptions.AutoRefresh)
                return false;

            if (mbAlwaysSelectPrivateFiles != userOptions.AlwaysSelectPrivateFiles)
                return false;

            if (mbCheckFileContentForChanged != userOptions.CheckFileContentForChanged)
                return false;

            return true;
        }

        /// <summary>
        /// True only when every bit of singleOption is set in options. For example, with options =
        /// FindChanged | FindPrivates and singleOption = FindChanged, the AND gives FindChanged, so
        /// the result is true. A zero singleOption always gives true.
        /// </summary>
        static bool IsActivated(WorkspaceStatusOptions singleOption, WorkspaceStatusOptions options)
        {
            return (options & singleOption) == singleOption;
        }

        /// <summary>
        /// Returns early when debug logging is off, so the string is built only when it will be
        /// written.
        /// </summary>
        static void LogPreferences(WorkspaceStatusOptions result)
        {
            if (!mLog.IsDebugEnabled())
                return;

            // Only the first entry has no " | " prefix. For example, FindChanged | FindPrivates
            // logs "WorkspaceStatusOptions: [ | FindChanged | FindPrivates]". Flags not tested
            // below, such as ShowCloakedItems, never appear.
            string debugMessage = "WorkspaceStatusOptions: [";

            if (IsActivated(WorkspaceStatusOptions.CalculateLocalMoves, result))
                debugMessage += "CalculateLocalMoves";

            if (IsActivated(WorkspaceStatusOptions.FindAdded, result))
                debugMessage += " | FindAdded";

            if (IsActivated(WorkspaceStatusOptions.FindChanged, result))
                debugMessage += " | FindChanged";

            if (IsActivated(WorkspaceStatusOptions.FindCheckouts, result))
                debugMessage += " | FindCheckouts";

            if (IsActivated(WorkspaceStatusOptions.FindDeleted, result))
                debugMessage += " | FindDeleted";

            if (IsActivated(WorkspaceStatusOptions.FindLocallyDeleted, result))
                debugMessage += " | FindLocallyDeleted";

            if (IsActivated(WorkspaceStatusOptions.FindMoved, result))
                debugMessage += " | FindMoved";

            if (IsActivated(WorkspaceStatusOptions.FindPrivates, result))
                debugMessage += " | FindPrivates";

            if (IsActivated(WorkspaceStatusOptions.ShowIgnoredItems, result))
                debugMessage += " | ShowIgnored";

            if (IsActivated(WorkspaceStatusOptions.ShowChangedHiddenItems, result))
                debugMessage += " | ShowHiddenChanges";

            debugMessage += "]";

            mLog.Debug(debugMessage);
        }

        /// <summary>
        /// Snapshot of the settings, filled by a constructor or LoadPendingChangesOptions and read
        /// by SavePreferences and AreSameOptions.
        /// </summary>
        WorkspaceStatusOptions mWorkspaceStatusOptions;
        MovedMatchingOptions mMovedMatchingOptions;
        bool mbUseChangeLists;
        bool mbGroupInCategories;
        bool mbViewAsATree;
        bool mbAutoRefresh;
        bool mbAlwaysSelectPrivateFiles;
        bool mbCheckFileContentForChanged;

        /// <summary>
        /// One logger named "PendingChangesView" shared by every instance and by the static
        /// methods.
        /// </summary>
        static readonly ILog mLog = LogManager.GetLogger("PendingChangesView");
    }
}
