/*
 * Maps each ExternalTool choice to the executable and argument template it runs with, for either
 * the diff or the merge tools view. GetExternalToolInfo dispatches on the tool. Each builder picks
 * the diff template when the view type is DiffToolsView, and the merge template for any other
 * view. Templates hold quoted @-placeholders such as @sourcefile and @output, which stay literal
 * here. Display names come from PlasticLocalization, and PlatformIdentifier decides between Mac
 * and other paths where a tool needs it.
 */
using Codice.Client.Common;
using Codice.CM.Common;
using Codice.Utils;

namespace PlasticGui.PreferencesWindow
{
    public static class ExternalToolInfoFactory
    {
        public const string LEGACY_DEFAULT_TOOL_WINDOWS = "mergetool";
        public const string LEGACY_DEFAULT_TOOL_GTK = "gtkmergetool";
        public const string LEGACY_DEFAULT_TOOL_MACOS = "/usr/local/bin/macmergetool";

        /// <summary>
        /// Absolute Mac application path, returned whatever platform the caller runs on.
        /// </summary>
        private const string FILEMERGE_TOOL_MACOS =
            "/Applications/Xcode.app/Contents/Applications/FileMerge.app/Contents/MacOS/FileMerge";

        /// <summary>
        /// The diff form passes two files. The merge form adds the base file and an output target.
        /// Each placeholder is wrapped in quotes so a path with spaces stays one argument.
        /// </summary>
        private const string FILEMERGE_DIFF_TOOL_ARGUMENTS =
            "-left \"@sourcefile\" -right \"@destinationfile\"";
        private const string FILEMERGE_MERGE_TOOL_ARGUMENTS =
            "-ancestor \"@basefile\" -left \"@sourcefile\" -right \"@destinationfile\" -merge \"@output\"";

        private const string KDIFF3_TOOL = "kdiff3";
        /// <summary>
        /// Used only when PlatformIdentifier.IsMac() is true; on other platforms the bare name in
        /// KDIFF3_TOOL is given instead.
        /// </summary>
        private const string KDIFF3_TOOL_MACOS =
            "/Applications/kdiff3.app/Contents/MacOS/kdiff3";
        /// <summary>
        /// The --L options pass symbolic labels alongside the files, and the merge form names its
        /// output file with -o.
        /// </summary>
        private const string KDIFF3_DIFF_TOOL_ARGUMENTS =
            "\"@sourcefile\" \"@destinationfile\" --L1 \"@sourcesymbolic\" --L2 \"@destinationsymbolic\"";
        private const string KDIFF3_MERGE_TOOL_ARGUMENTS =
            "-b \"@basefile\" \"@sourcefile\" \"@destinationfile\" --L1 \"@basesymbolic\" --L2 \"@sourcesymbolic\" --L3 \"@destinationsymbolic\" -o \"@output\" --auto";

        /// <summary>
        /// Shared by both views, because GetUnitySmartMergeToolInfo takes no view type and diff and
        /// merge get this same command.
        /// </summary>
        private const string UNITYMERGE_TOOL_ARGUMENTS =
            "merge -p \"@basefile\" \"@sourcefile\" \"@destinationfile\" \"@output\"";

        /// <summary>
        /// Returns null for any ExternalTool value outside the six cases, so callers must check the
        /// result. Custom and UnitySmartMerge ignore the view type.
        /// </summary>
        public static ExternalToolInfo GetExternalToolInfo(ToolsViewType type, ExternalTool tool)
        {
            switch (tool)
            {
                case ExternalTool.Default:
                    return GetDefaultToolInfo(type);
                case ExternalTool.FileMerge:
                    return GetFileMergeToolInfo(type);
                case ExternalTool.KDiff3:
                    return GetKDiff3ToolInfo(type);
                case ExternalTool.SemanticMerge:
                    return GetSemanticMergeToolInfo(type);
                case ExternalTool.Custom:
                    return GetCustomToolInfo();
                case ExternalTool.UnitySmartMerge:
                    return GetUnitySmartMergeToolInfo();
            }
            return null;
        }

        private static ExternalToolInfo GetDefaultToolInfo(ToolsViewType type)
        {
            // Default runs the GUI's own executable with the xmerge subcommand. The merge form
            // adds base, result, merge type, encoding, progress and extra-info placeholders. The
            // leading space stays in Arguments, and ToolCommandParser.GetToolCommand trims only
            // the ends of the joined string.
            string args = type == ToolsViewType.DiffToolsView ?
                " xmerge -s=\"@sourcefile\" -sn=\"@sourcesymbolic\" -d=\"@destinationfile\" -dn=\"@destinationsymbolic\" -t=\"@filetype\" -i=\"@comparationmethod\" -e=\"@fileencoding\""
                :
                " xmerge -b=\"@basefile\" -bn=\"@basesymbolic\" -s=\"@sourcefile\" -sn=\"@sourcesymbolic\" -d=\"@destinationfile\" -a -r=\"@output\" -t=\"@filetype\" -i=\"@comparationmethod\" -e=\"@fileencoding\" -m=\"@mergetype\" -re=\"@resultencoding\" --progress=\"@progress\" --extrainfofile=\"@extrainfofile\"";

            return new ExternalToolInfo(
                ExternalTool.Default,
                PlasticLocalization.GetString(PlasticLocalization.Name.Default),
                DiffMergeToolConfig.GetPlasticGuiExecutableName(),
                args);
        }

        private static ExternalToolInfo GetFileMergeToolInfo(ToolsViewType type)
        {
            string args = type == ToolsViewType.DiffToolsView ?
                FILEMERGE_DIFF_TOOL_ARGUMENTS : FILEMERGE_MERGE_TOOL_ARGUMENTS;

            return new ExternalToolInfo(
                ExternalTool.FileMerge,
                PlasticLocalization.GetString(PlasticLocalization.Name.FileMerge),
                FILEMERGE_TOOL_MACOS,
                args);
        }

        private static ExternalToolInfo GetKDiff3ToolInfo(ToolsViewType type)
        {
            // On Mac the app-bundle path constant is used; on every other platform the bare
            // executable name is used.
            string executableName = PlatformIdentifier.IsMac() ? KDIFF3_TOOL_MACOS : KDIFF3_TOOL;

            string args = type == ToolsViewType.DiffToolsView ?
                KDIFF3_DIFF_TOOL_ARGUMENTS : KDIFF3_MERGE_TOOL_ARGUMENTS;

            return new ExternalToolInfo(
                ExternalTool.KDiff3,
                PlasticLocalization.GetString(PlasticLocalization.Name.KDiff3),
                executableName, args);
        }

        private static ExternalToolInfo GetSemanticMergeToolInfo(ToolsViewType type)
        {
            // Uses the same host executable as Default, but with the semanticmerge subcommand. Its
            // merge form also passes -dn, which the Default merge form omits.
            string args = type == ToolsViewType.DiffToolsView ?
                 " semanticmerge -s=\"@sourcefile\" -sn=\"@sourcesymbolic\" -d=\"@destinationfile\" -dn=\"@destinationsymbolic\""
                 :
                 " semanticmerge -b=\"@basefile\" -bn=\"@basesymbolic\" -s=\"@sourcefile\" -sn=\"@sourcesymbolic\" -d=\"@destinationfile\" -dn=\"@destinationsymbolic\" -a -r=\"@output\" -i=\"@comparationmethod\" -e=\"@fileencoding\" --progress=\"@progress\" --extrainfofile=\"@extrainfofile\"";

            return new ExternalToolInfo(
                ExternalTool.SemanticMerge,
                PlasticLocalization.GetString(PlasticLocalization.Name.SemanticMerge),
                DiffMergeToolConfig.GetPlasticGuiExecutableName(),
                args);
        }

        private static ExternalToolInfo GetUnitySmartMergeToolInfo()
        {
            // The executable path comes from GetUnityYAMLMergeInstallationPath, and the Windows
            // variant is used on every non-Mac platform.
            return new ExternalToolInfo(
                ExternalTool.UnitySmartMerge,
                PlasticLocalization.GetString(PlasticLocalization.Name.UnitySmartMerge),
                PlatformIdentifier.IsMac() ?
                    GetUnityYAMLMergeInstallationPath.ForMacOs() :
                    GetUnityYAMLMergeInstallationPath.ForWindows(),
                UNITYMERGE_TOOL_ARGUMENTS);
        }

        private static ExternalToolInfo GetCustomToolInfo()
        {
            // Both the executable and the arguments start empty, so nothing is prefilled for the
            // Custom choice.
            return new ExternalToolInfo(
                ExternalTool.Custom,
                PlasticLocalization.GetString(PlasticLocalization.Name.Custom),
                string.Empty, string.Empty);
        }
    }
}
