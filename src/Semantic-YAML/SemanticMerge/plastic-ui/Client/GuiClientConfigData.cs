/*
 * Field bag for the GUI client settings. GuiClientConfig fills it by reflection, so each public
 * field name is a key in guiclient.conf, and the initializers are the defaults used when an entry
 * is absent.
 */
namespace Codice.CM.Client.Gui
{
    public class GuiClientConfigData
    {
        public string HeaderCommentMode = string.Empty;
        public string HeaderCommentStr = string.Empty;
        public int RecentWorkspacesCount = 7;
        public bool ShowEmptyCommentWarning = true;
        public string ComparisonMethod = "NotIgnore";
        public string ResultEncoding = string.Empty;
        public string Encoding = string.Empty;
        public string MergeResolutionType = "Forced";
        public bool CloseViewAndShowPendingChangesAfterMerge = true;
        /// <summary>
        /// Fields without an initializer default to false or 0.
        /// </summary>
        public bool CommitCalculateManuallyMoved;
        public double AllowedChangesPerUnit;
        public bool CommitMovedBinOnlySameExtension;
        public bool CommitMovedTxtOnlySameExtension;
        public bool ErrorPendingChangesOnSwitch = true;
        public bool WarnMergeWithChangedItems;
    }
}
