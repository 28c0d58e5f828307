/*
 * Plain data types for semantic diff icons. They hold where an icon is drawn, the line span of its
 * declaration, the declarations it compares, optional target declarations and lines for code that
 * moved elsewhere, and conflict info. DiffIcons keeps separate lists for the left and right panes.
 */
using System.Collections.Generic;

using Codice.Tree;

namespace XDiffGui.Semantic
{
    public class IconPosition
    {
        public int Line { get; private set; }
        public int Column { get; private set; }

        public IconPosition(int line, int column)
        {
            Line = line;
            Column = column;
        }
    }

    public class DeclarationRange
    {
        public int StartLine { get; private set; }
        public int EndLine { get; private set; }

        public int Length { get { return EndLine - StartLine; } }

        public DeclarationRange(int startLine, int endLine)
        {
            StartLine = startLine;
            EndLine = endLine;
        }
    }

    public class DiffIcon
    {
        public DiffIconType IconType { get; set; }
        public IconPosition IconPosition { get; set; }
        public DeclarationRange DeclarationRange { get; set; }

        public Declaration BaseDeclaration { get; set; }
        public Declaration Declaration { get; set; }

        public Declaration TargetBaseDeclaration { get; set; }
        public Declaration TargetDeclaration { get; set; }
        public int TargetStartLine { get; set; }
        public int TargetEndLine { get; set; }

        public DiffIconConflictInfo ConflictInfo { get; set; }

        /// <summary>
        /// True when either target declaration is set. DiffIconDraw.GetColor uses it to choose the
        /// multi-file moved color.
        /// </summary>
        public bool IsMultiFile {
            get
            {
                return TargetBaseDeclaration != null || TargetDeclaration != null;
            }
        }
    }

    public class DiffIcons
    {
        public List<DiffIcon> Left { get; set; }
        public List<DiffIcon> Right { get; set; }

        /// <summary>
        /// Both lists start empty, so callers can add icons without null checks.
        /// </summary>
        public DiffIcons()
        {
            Left = new List<DiffIcon>();
            Right = new List<DiffIcon>();
        }
    }
}
