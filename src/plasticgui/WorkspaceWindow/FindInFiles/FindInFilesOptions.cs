/*
 * Settings for a find-in-files search and the tab widths used while matching. FindInFilesOptions
 * holds the search term, case rule, which revision sides to search, which files to target, and an
 * optional extension list. TextBoxesConfiguration gives the tab width for the left, right and
 * single-content text views.
 */
using System.Collections.Generic;

namespace PlasticGui.WorkspaceWindow.FindInFiles
{
    public class FindInFilesOptions
    {
        /// <summary>
        /// A null list and an empty list both count as having no filter.
        /// </summary>
        public bool HasExtensionFilter
        {
            get
            {
                if (Extensions == null || Extensions.Count == 0)
                    return false;

                return true;
            }
        }

        public string SearchTerm = string.Empty;
        /// <summary>
        /// Both makes Finder search the left and right revisions of each entry.
        /// </summary>
        public EnumTargetRevision TargetRevision = EnumTargetRevision.Both;
        public EnumTargetFiles TargetFiles = EnumTargetFiles.All;
        public List<string> Extensions = null;
        public bool IsMatchCase = false;
    }

    /// <summary>
    /// Finder picks one of these per search: left or right when both revisions exist, and content
    /// when one side is missing.
    /// </summary>
    public class TextBoxesConfiguration
    {
        public int LeftTextBoxTabSpaces = 4;
        public int RightTextBoxTabSpaces = 4;
        public int ContentTextBoxTabSpaces = 8;
    }
}
