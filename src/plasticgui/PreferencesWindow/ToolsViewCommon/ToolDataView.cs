/*
 * Produces the text shown in a tool table cell for one ToolData row. It picks the column by
 * comparing the identifier with localized column titles.
 */
using Codice.Client.Common;
using Codice.CM.Common;

namespace PlasticGui.PreferencesWindow
{
    public class ToolDataView
    {
        public const string ANY_EXTENSION = "*";

        private const string BINARY_TYPE_SUFFIX = "$binary";
        private const string TEXT_TYPE_SUFFIX = "$text";
        private const string INTERNAL_DIFF_TOOL_KEY = "$internal_tool";

        public static string GetColumnText(ToolData toolData, string columnIdentifier)
        {
            if (toolData == null)
                return string.Empty;

            if (columnIdentifier == PlasticLocalization.GetString(
                    PlasticLocalization.Name.TypeSuffixColumn))
            {
                // A specific extension list is shown as is. The "*" wildcard is shown as $binary
                // or $text, according to FileType.
                if (toolData.FileExtensions != ANY_EXTENSION)
                    return toolData.FileExtensions;

                return toolData.FileType == EnumRevisionType.Binary ?
                    BINARY_TYPE_SUFFIX : TEXT_TYPE_SUFFIX;
            }

            if (columnIdentifier == PlasticLocalization.GetString(
                    PlasticLocalization.Name.DiffCommandColumn)
                || columnIdentifier == PlasticLocalization.GetString(
                    PlasticLocalization.Name.MergeCommandColumn))
            {
                // Only the first command is shown, and a row without commands shows nothing.
                if (toolData.Tools == null || toolData.Tools.Length == 0)
                    return string.Empty;

                string tool = toolData.Tools[0];
                // The $internal_tool marker is replaced by the Default tool's diff command, such
                // as `"<gui executable>"  xmerge -s=...`, built through ExternalToolInfoFactory
                // and ToolCommandParser.
                return tool == INTERNAL_DIFF_TOOL_KEY ?
                    GetDefaultDiffTool() :
                    tool;
            }

            // Unknown column identifiers, and every column of a null row, give an empty string.
            return string.Empty;
        }

        static string GetDefaultDiffTool()
        {
            ExternalToolInfo info =
                ExternalToolInfoFactory.GetExternalToolInfo(
                    ToolsViewType.DiffToolsView, ExternalTool.Default);

            return ToolCommandParser.GetToolCommand(
                info.ExecutableName, info.Arguments);
        }
    }
}
