/*
 * Maps a tool choice and an operation kind (diff, three-way merge, two-way merge) to an
 * ExternalToolInfo with the executable name, an argument template and candidate install folders.
 * GetExternalToolInfo picks a per-tool builder, and that builder gets its template from a per-tool
 * argument switch. The folder helpers join a fixed folder name onto Program Files, Program Files
 * (x86), local application data or the user profile. Templates hold #-prefixed placeholders such
 * as #sourcefile and #output, which are kept verbatim here.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Codice.CM.SemanticMerge.Gui.Model;

namespace Codice.CM.SemanticMerge.Gui
{
    public static class ExternalToolInfoFactory
    {
        /// <summary>
        /// Any enum value without a case returns null, so callers must allow for no info at all.
        /// </summary>
        public static ExternalToolInfo GetExternalToolInfo(ExternalToolType type, ExternalTool tool)
        {
            switch (tool) {
                case ExternalTool.Default:
                    return GetDefaultToolInfo(type);
                case ExternalTool.BeyondCompare:
                    return GetBeyondCompareToolInfo(type);
                case ExternalTool.KDiff3:
                    return GetKDiff3ToolInfo(type);
                case ExternalTool.P4Merge:
                    return GetP4MergeToolInfo(type);
                case ExternalTool.Custom:
                    return GetCustomToolInfo();
            }

            return null;
        }

        /// <summary>
        /// The default tool gets a null path list and is named by DEFAULT_TOOL alone, with no
        /// folder search.
        /// </summary>
        static ExternalToolInfo GetDefaultToolInfo(ExternalToolType type)
        {
            return new ExternalToolInfo(
                ExternalTool.Default, DEFAULT_TOOL,
                GetDefaultToolArguments(type),
                null
            );
        }

        /// <summary>
        /// Candidates are ordered 64-bit Program Files, then x86, then local application data, with
        /// the version 4 folder ahead of version 3 at each root, which is the order a caller
        /// walking the list would try.
        /// </summary>
        static ExternalToolInfo GetBeyondCompareToolInfo(ExternalToolType type)
        {
            List<string> paths = new List<string>();
            paths.Add(GetProgramFilesFolder(BEYOND_COMPARE_TOOL_4V_FOLDER));
            paths.Add(GetProgramFilesFolder(BEYOND_COMPARE_TOOL_3V_FOLDER));
            paths.Add(GetProgramFilesX86Folder(BEYOND_COMPARE_TOOL_4V_FOLDER));
            paths.Add(GetProgramFilesX86Folder(BEYOND_COMPARE_TOOL_3V_FOLDER));
            paths.Add(GetApplicationDataFolder(BEYOND_COMPARE_TOOL_4V_FOLDER));
            paths.Add(GetApplicationDataFolder(BEYOND_COMPARE_TOOL_3V_FOLDER));

            return new ExternalToolInfo(
                ExternalTool.BeyondCompare, BEYOND_COMPARE_TOOL, 
                GetBeyondCompareToolArguments(type),
                paths
            );
        }

        /// <summary>
        /// Only the two Program Files roots are listed here, with no per-user folder.
        /// </summary>
        static ExternalToolInfo GetKDiff3ToolInfo(ExternalToolType type)
        {
            List<string> paths = new List<string>();
            paths.Add(GetProgramFilesFolder(KDIFF3_TOOL_FOLDER));
            paths.Add(GetProgramFilesX86Folder(KDIFF3_TOOL_FOLDER));

            return new ExternalToolInfo(ExternalTool.KDiff3, KDIFF3_TOOL,
                GetKDiff3ToolArguments(type), 
                paths);
        }

        /// <summary>
        /// Adds the user profile as a fourth root, after the same folder under local application
        /// data.
        /// </summary>
        static ExternalToolInfo GetP4MergeToolInfo(ExternalToolType type)
        {
            List<string> paths = new List<string>();
            paths.Add(GetProgramFilesFolder(P4MERGE_TOOL_FOLDER));
            paths.Add(GetProgramFilesX86Folder(P4MERGE_TOOL_FOLDER));
            paths.Add(GetApplicationDataFolder(P4MERGE_TOOL_FOLDER));
            paths.Add(GetUserProfileFolder(P4MERGE_TOOL_FOLDER));

            return new ExternalToolInfo(ExternalTool.P4Merge, P4MERGE_TOOL,
                GetP4MergeToolArguments(type),
                paths);
        }

        /// <summary>
        /// Custom yields empty executable and argument strings rather than null, plus a null path
        /// list.
        /// </summary>
        static ExternalToolInfo GetCustomToolInfo()
        {
            return new ExternalToolInfo(ExternalTool.Custom, string.Empty, string.Empty, null);
        }

        /// <summary>
        /// Only Diff and Merge are handled, so TwoWayMerge and any other type return null.
        /// </summary>
        static string GetDefaultToolArguments(ExternalToolType type)
        {
            switch(type)
            {
                case ExternalToolType.Diff:
                    return DEFAULT_DIFF_TOOL_ARGUMENTS;
                case ExternalToolType.Merge:
                    return DEFAULT_MERGE_TOOL_ARGUMENTS;
            }

            return null;
        }

        /// <summary>
        /// The only argument switch with all three operation kinds besides the KDiff3 one.
        /// </summary>
        static string GetBeyondCompareToolArguments(ExternalToolType type)
        {
            switch (type)
            {
                case ExternalToolType.Diff:
                    return BEYOND_COMPARE_DIFF_TOOL_ARGUMENTS;
                case ExternalToolType.Merge:
                    return BEYOND_COMPARE_MERGE_TOOL_ARGUMENTS;
                case ExternalToolType.TwoWayMerge:
                    return BEYOND_COMPARE_2WAYMERGE_TOOL_ARGUMENTS;
            }

            return null;
        }

        static string GetKDiff3ToolArguments(ExternalToolType type)
        {
            switch (type)
            {
                case ExternalToolType.Diff:
                    return KDIFF3_DIFF_TOOL_ARGUMENTS;
                case ExternalToolType.Merge:
                    return KDIFF3_MERGE_TOOL_ARGUMENTS;
                case ExternalToolType.TwoWayMerge:
                    return KDIFF3_2WAYMERGE_TOOL_ARGUMENTS;
            }

            return null;
        }

        /// <summary>
        /// Has no TwoWayMerge case, so that type returns null for this tool.
        /// </summary>
        static string GetP4MergeToolArguments(ExternalToolType type)
        {
            switch (type)
            {
                case ExternalToolType.Diff:
                    return P4MERGE_DIFF_TOOL_ARGUMENTS;
                case ExternalToolType.Merge:
                    return P4MERGE_MERGE_TOOL_ARGUMENTS;
            }

            return null;
        }

        /// <summary>
        /// ExpandEnvironmentVariables leaves an undefined variable's text unchanged, so without
        /// %ProgramW6432% the result starts with the literal "%ProgramW6432%" and points nowhere.
        /// </summary>
        static string GetProgramFilesFolder(string folder)
        {
            return Path.Combine(
                Environment.ExpandEnvironmentVariables("%ProgramW6432%"),
                folder);
        }

        /// <summary>
        /// Same as GetProgramFilesFolder but rooted at %ProgramFiles(x86)%, with the same literal
        /// fallback when it is undefined.
        /// </summary>
        static string GetProgramFilesX86Folder(string folder)
        {
            return Path.Combine(
                Environment.ExpandEnvironmentVariables("%ProgramFiles(x86)%"),
                folder);
        }

        /// <summary>
        /// Uses the SpecialFolder lookup rather than an environment variable, so no placeholder
        /// text can remain in the path.
        /// </summary>
        static string GetUserProfileFolder(string folder)
        {
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
                folder);
        }

        static string GetApplicationDataFolder(string folder)
        {
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                folder);
        }

        const string DEFAULT_TOOL = "mergetool";
        /// <summary>
        /// Each value is wrapped in escaped quotes so paths and symbolic names with spaces stay one
        /// argument.
        /// </summary>
        const string DEFAULT_DIFF_TOOL_ARGUMENTS =
            "-s=\"#sourcefile\" -sn=\"#sourcesymbolic\" " +
            "-d=\"#destinationfile\" -dn=\"#destinationsymbolic\" " +
            "-t=\"#filetype\" -i=\"#comparationmethod\" -e=\"#fileencoding\" --textonly";

        /// <summary>
        /// Extends the diff template with the base file and name in front, plus the -r output path
        /// and -re result encoding at the end.
        /// </summary>
        const string DEFAULT_MERGE_TOOL_ARGUMENTS =
            "-b=\"#basefile\" -bn=\"#basesymbolic\" " +
            "-s=\"#sourcefile\" -sn=\"#sourcesymbolic\" " +
            "-d=\"#destinationfile\" -dn=\"#destinationsymbolic\" " +
            "-t=\"#filetype\" -i=\"#comparationmethod\" -e=\"#fileencoding\" --textonly " +
            "-r=\"#output\" -re=\"#resultencoding\"";

        const string KDIFF3_TOOL = "kdiff3";
        const string KDIFF3_TOOL_FOLDER = "KDiff3";
        const string KDIFF3_DIFF_TOOL_ARGUMENTS =
            "\"#sourcefile\" \"#destinationfile\" " +
            "--L1 \"#sourcesymbolic\" --L2 \"#destinationsymbolic\"";

        /// <summary>
        /// Here the base file goes first and is flagged with -b, and the L1 to L3 labels follow the
        /// same base, source, destination order.
        /// </summary>
        const string KDIFF3_MERGE_TOOL_ARGUMENTS =
            "-b \"#basefile\" \"#sourcefile\" \"#destinationfile\" " + 
            "--L1 \"#basesymbolic\" --L2 \"#sourcesymbolic\" --L3 \"#destinationsymbolic\" " +
            "-o \"#output\"";

        /// <summary>
        /// Same as the KDiff3 diff template, plus -o "#output" so the two-way comparison writes a
        /// result file.
        /// </summary>
        const string KDIFF3_2WAYMERGE_TOOL_ARGUMENTS =
            "\"#sourcefile\" \"#destinationfile\" " + 
            "--L1 \"#sourcesymbolic\" --L2 \"#destinationsymbolic\" " +
            "-o \"#output\"";

        const string BEYOND_COMPARE_TOOL = "BComp";
        const string BEYOND_COMPARE_TOOL_3V_FOLDER = "Beyond Compare 3";
        const string BEYOND_COMPARE_TOOL_4V_FOLDER = "Beyond Compare 4";

        const string BEYOND_COMPARE_DIFF_TOOL_ARGUMENTS =
            "\"#sourcefile\" \"#destinationfile\" " +
            "-lefttitle=\"#sourcesymbolic\" " +
            "-righttitle=\"#destinationsymbolic\"";

        /// <summary>
        /// These arguments are positional as source, destination, base, output, unlike the KDiff3
        /// and P4MERGE merge templates, which pass the base file first.
        /// </summary>
        const string BEYOND_COMPARE_MERGE_TOOL_ARGUMENTS =
            "\"#sourcefile\" \"#destinationfile\" \"#basefile\" \"#output\" " +
            "-lefttitle=\"#sourcesymbolic\" " +
            "-righttitle=\"#destinationsymbolic\" " +
            "-centertitle=\"#basesymbolic\" " +
            "-outputtitle=\"merge result\"";

        /// <summary>
        /// With no base file, the result path is passed through -savetarget instead of as a
        /// positional argument.
        /// </summary>
        const string BEYOND_COMPARE_2WAYMERGE_TOOL_ARGUMENTS =
            "\"#sourcefile\" \"#destinationfile\" " +
            "-lefttitle=\"#sourcesymbolic\" " +
            "-righttitle=\"#destinationsymbolic\" " +
            "-savetarget=\"#output\"";

        const string P4MERGE_TOOL = "p4merge";
        const string P4MERGE_TOOL_FOLDER = "Perforce";

        const string P4MERGE_DIFF_TOOL_ARGUMENTS =
            "\"#sourcefile\" \"#destinationfile\"";

        /// <summary>
        /// Purely positional: base, source, destination, then output, with no labels for the
        /// symbolic names.
        /// </summary>
        const string P4MERGE_MERGE_TOOL_ARGUMENTS =
            "\"#basefile\" \"#sourcefile\" \"#destinationfile\" \"#output\"";
    }
}
