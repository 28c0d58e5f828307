/*
 * Supports the Clang-based C++ parsing with text-level helpers. CharacterFinder scans the
 * translation unit's ASCII source for characters, brace pairs and line boundaries, and uses
 * CommentsChecker to skip hits that fall inside Clang comments. ClangIssuesRecoverer rewrites
 * source before parsing to work around two Clang problems: it reverses preprocessor directive
 * keywords and prepends a memset macro. It records what it changed so the text and the resulting
 * tree can be put back afterwards. CommentAttacher widens declaration nodes so that comments lying
 * outside any node's header become part of a neighbouring node on the same line.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

using ClangSharp;
using Codice.LogWrapper;
using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    class CharacterFinder
    {
        /// <summary>
        /// Equals -1, the same value string.LastIndexOf returns on a miss, so search results pass
        /// straight through.
        /// </summary>
        internal const int NOT_FOUND = -1;

        internal static bool IsOutsideCommentsInRange(
            TranslationUnit translationUnit, int start, int end, params char[] characters)
        {
            int pos = FindOutsideCommentsInRange(translationUnit, start, end, characters);
            return pos != NOT_FOUND;
        }

        /// <summary>
        /// Searches backward over [start, end) and returns the rightmost offset holding any of the
        /// characters that is not inside a comment. After a hit inside a comment, the search
        /// resumes one position earlier. Example: start 10, end 20 searches 19 down to 10; if a hit
        /// at 17 lies in a comment, the next search covers 16 down to 10.
        /// </summary>
        internal static int FindOutsideCommentsInRange(
            TranslationUnit translationUnit, int start, int end, params char[] characters)
        {
            int limit = end - 1;
            while (limit >= start)
            {
                // Counts the offsets from start through limit inclusive, so the backward search
                // never goes below start.
                int length = limit - start + 1;
                limit = LastIndexOf(translationUnit, limit, length, characters);

                if (limit == NOT_FOUND)
                    return NOT_FOUND;

                // IsWithinComment walks every comment of the unit, so each candidate hit costs one
                // pass over the comments.
                if (!CommentsChecker.IsWithinComment(translationUnit, limit))
                    return limit;

                limit--;
            }

            return NOT_FOUND;
        }

        /// <summary>
        /// Finds the first '{' and the '}' that brings the nesting count back to zero. For
        /// "a{b{c}d}e", first is 1 and last is 7. Returns false, with last still NOT_FOUND, when no
        /// closing brace brings the count to zero.
        /// </summary>
        internal static bool FindBraces(
            string text, out int first, out int last)
        {
            first = last = NOT_FOUND;
            int counter = 0;

            for (int index = 0; index < text.Length; index++)
            {
                char c = text[index];

                if (c == '{')
                {
                    if (first == NOT_FOUND)
                        first = index;

                    counter++;
                }
                if (c == '}' && --counter == 0)
                {
                    last = index;
                    return first != NOT_FOUND;
                }
            }

            return false;
        }

        /// <summary>
        /// Walks backward from the character before from and returns the offset just after the
        /// nearest CR or LF, or min when none is found at or above min. For "ab\ncd" with from 4
        /// and min 0, index 2 is '\n', so the result is 3.
        /// </summary>
        internal static int FindStartOfLine(int from, int min, string text)
        {
            for (int i = from - 1; i >= min; i--)
            {
                char c = text[i];

                if (c == '\r' || c == '\n')
                    return i + 1;
            }

            return min;
        }

        /// <summary>
        /// Returns the offset just past the first line break at or after start, or end when no
        /// break occurs before end. A CRLF counts as one two-character break: for "ab\r\ncd" with
        /// start 0 and end 6, the break at 2 has size 2, so the result is 4.
        /// </summary>
        internal static int FindEndOfLine(
            TranslationUnit translationUnit, int start, int end)
        {
            for (int index = start; index < end; index++)
            {
                int size;
                if (TryFindEndOfLine(index, end, translationUnit.AsciiSource, out size))
                    return index + size;
            }

            return end;
        }

        /// <summary>
        /// Reports whether current sits on a line break, with its width in size: 1 for LF or a lone
        /// CR, 2 for CR followed by LF, and NOT_FOUND otherwise.
        /// </summary>
        internal static bool TryFindEndOfLine(
             int current, int limit, string text, out int size)
        {
            if (current > limit)
            {
                size = NOT_FOUND;
                return false;
            }

            size = 1;
            char c = text[current];

            if (c == '\n')
                return true;

            if (c == '\r')
            {
                // The LF counts only if it lies before limit, so a CR just before limit is treated
                // as a one-character break.
                if ((current + 1 < limit) && (text[current + 1] == '\n'))
                    size = 2;
                return true;
            }

            size = NOT_FOUND;
            return false;
        }

        /// <summary>
        /// Both overloads search backward from end over length characters; a single character uses
        /// the char overload, and an empty set finds nothing.
        /// </summary>
        static int LastIndexOf(
           TranslationUnit translationUnit, int end, int length, params char[] characters)
        {
            if (characters.Length == 0)
                return NOT_FOUND;

            if (characters.Length == 1)
                return translationUnit.AsciiSource.
                    LastIndexOf(characters[0], end, length);

            return translationUnit.AsciiSource.LastIndexOfAny(characters, end, length);
        }
    }

    class CommentsChecker
    {
        /// <summary>
        /// Both extent offsets are treated as inclusive, so the character at a comment's end offset
        /// counts as inside it.
        /// </summary>
        internal static bool IsWithinComment(TranslationUnit translationUnit, int index)
        {
            foreach (Comment comment in translationUnit.GetComments())
            {
                if (index >= comment.Extent.Start.Offset && index <= comment.Extent.End.Offset)
                    return true;
            }

            return false;
        }
    }

    class ClangIssuesRecoverer
    {
        /// <summary>
        /// Bit flags recording which workarounds were applied to the current text; both can be set
        /// together.
        /// </summary>
        [Flags]
        internal enum ClangIssues
        {
            None = 0,
            MemsetPlusUnknownSizeof = 1,
            PreprocessorDirective = 2
        }

        /// <summary>
        /// Each match keeps its '#' and has the rest (any spaces or tabs plus the keyword)
        /// reversed, so "#ifdef" becomes "#fedfi". Each replacement has the same length as its
        /// match, so the offsets recorded by DisablePreprocessorDirective remain valid in the
        /// rewritten text.
        /// </summary>
        internal string ProtectPreprocessorDirective(string code)
        {
            string pattern = GetPreprocessorDirectivePattern();

            Regex regex = new Regex(pattern);

            MatchEvaluator me = new MatchEvaluator(
                (Match match) =>
                {
                    string r = DisablePreprocessorDirective(match);
                    return r;
                }
            );

            return regex.Replace(code, me);
        }

        /// <summary>
        /// Directive offsets recorded before this call are shifted by the length of any prepended
        /// define; offsets recorded afterwards are not shifted.
        /// </summary>
        internal string ProtectCode(string code)
        {
            return ProtectCodeAgainstMemsetSizeofIssue(code);
        }

        /// <summary>
        /// Only the memset workaround is undone in the tree; when it was not applied, the same tree
        /// comes back untouched.
        /// </summary>
        internal TreeNode RestoreOriginalTree(TreeNode tree)
        {
            if (!IsProtectionActivated(ClangIssues.MemsetPlusUnknownSizeof))
                return tree;

            return RemoveDefineMemsetDirective(tree);
        }

        /// <summary>
        /// Reversing a string is its own inverse, so reversing each recorded fragment again yields
        /// the original directive text.
        /// </summary>
        internal string RestoreOriginalText(string text)
        {
            return RestorePreprocessorDirective(text);
        }

        internal bool HasProtectedCode()
        {
            return IsProtectionActivated(ClangIssues.MemsetPlusUnknownSizeof);
        }

        internal bool NeedsToRewriteCode()
        {
            return IsProtectionActivated(ClangIssues.PreprocessorDirective);
        }

        string RestorePreprocessorDirective(string text)
        {
            if (!IsProtectionActivated(ClangIssues.PreprocessorDirective))
                return text;

            var result = new StringBuilder(text);
            EnablePreprocessorDirective(result);

            return result.ToString();
        }

        /// <summary>
        /// Applies only when both "memset" and "sizeof" occur as substrings anywhere in the code.
        /// It then prepends an 18-character define line and adds 18 to each recorded directive
        /// Start, so those offsets still point at the same characters.
        /// </summary>
        string ProtectCodeAgainstMemsetSizeofIssue(string code)
        {
            if (code.IndexOf("memset") == -1 || code.IndexOf("sizeof") == -1)
                return code;

            mProtectionAgainst |= ClangIssues.MemsetPlusUnknownSizeof;
            string define = "#define memset *2\n";

            foreach (Line line in mPreprocessorDirectives)
                line.Start += define.Length;

            return define + code;
        }

        /// <summary>
        /// Expects the root's first child to be the node built from the prepended define line.
        /// After that child is removed, an explicit stack visits the root and every descendant once
        /// and moves each location span up one line, because the define added exactly one line at
        /// the top.
        /// </summary>
        TreeNode RemoveDefineMemsetDirective(TreeNode tree)
        {
            TreeNode defineMemsetDirective = tree.Children[0];
            tree.RemoveChild(defineMemsetDirective);

            Stack<TreeNode> nodeStack = new Stack<TreeNode>();
            nodeStack.Push(tree);

            while (nodeStack.Count > 0)
            {
                TreeNode node = nodeStack.Pop();
                node.Declaration.LocationSpan.SubstractLine(1);

                if (!node.HasChildren)
                    continue;

                foreach (TreeNode child in node.Children)
                    nodeStack.Push(child);
            }

            return tree;
        }

        /// <summary>
        /// For the match "#  if" at index 40, the fragment is "  if", recorded with start 41 and
        /// length 4, and the match is replaced by "#fi  ".
        /// </summary>
        string DisablePreprocessorDirective(Match match)
        {
            string fragmentCode = match.Value.Substring(1);
            int start = match.Index + 1;
            int end = start + fragmentCode.Length;

            mPreprocessorDirectives.Add(new Line(start, end - start));
            mProtectionAgainst |= ClangIssues.PreprocessorDirective;

            return string.Concat(match.Value[0].ToString(), Reverse(fragmentCode));
        }

        /// <summary>
        /// Each replacement is bounded to its recorded range and keeps the same length, so the
        /// later ranges are unaffected.
        /// </summary>
        void EnablePreprocessorDirective(StringBuilder code)
        {
            foreach (Line line in mPreprocessorDirectives)
            {
                string codeFragment = code.ToString(line.Start, line.Length);
                code.Replace(codeFragment, Reverse(codeFragment), line.Start, line.Length);
            }
        }

        string Reverse(string s)
        {
            char[] charArray = s.ToCharArray();
            Array.Reverse(charArray);
            return new string(charArray);
        }

        string GetPreprocessorDirectivePattern()
        {
            return string.Format("#{0}{1}|#{0}{2}|#{0}{3}|#{0}{4}|#{0}{5}|#{0}{6}|#{0}{7}",
                @"[ \t]*", "pragma", "ifdef", "ifndef", "if", "else", "elif", "endif");
        }

        /// <summary>
        /// True only when every bit of type is set.
        /// </summary>
        bool IsProtectionActivated(ClangIssues type)
        {
            return (mProtectionAgainst & type) == type;
        }

        /// <summary>
        /// Offset and length of one reversed directive fragment in the protected text.
        /// </summary>
        class Line
        {
            internal int Start;
            internal int Length;

            internal Line(int start, int length)
            {
                Start = start;
                Length = length;
            }
        }

        /// <summary>
        /// This state accumulates across calls and nothing in the class clears it, so one instance
        /// belongs to one text as it goes through protection and restoration.
        /// </summary>
        List<Line> mPreprocessorDirectives = new List<Line>();
        ClangIssues mProtectionAgainst = ClangIssues.None;
    }

    class CommentAttacher
    {
        /// <summary>
        /// Indexes the declarations by their first and last LocationSpan line, and nodes that share
        /// a line share one list. The cached nodes are the same objects that Attach later widens.
        /// </summary>
        internal CommentAttacher(IList<Node> declarations)
        {
            mDeclarations = declarations;

            mDeclarationsByFirstLine = new Dictionary<int, List<Node>>();
            mDeclarationsByLastLine = new Dictionary<int, List<Node>>();

            InitializeDeclarationsByFirstLineCache();
            InitializeDeclarationsByLastLineCache();
        }

        /// <summary>
        /// A comment inside a node's header region is skipped. Otherwise it is attached as trailing
        /// to a node ending on the comment's first line, or failing that as leading to a node
        /// starting on its last line, so trailing wins when both apply. Only the Start and End
        /// offsets change; the line caches are not rebuilt.
        /// </summary>
        internal void Attach(IList<Comment> commentList)
        {
            foreach(Comment c in commentList)
            {
                if (IsCommentIncludedInNode(c))
                    continue;

                bool hasBeenTrailingComment = TryAttachTrailingComment(c);

                if (hasBeenTrailingComment)
                    continue;

                TryAttachLeadingComment(c);
            }
        }

        void InitializeDeclarationsByFirstLineCache()
        {
            foreach(Node node in mDeclarations)
            {
                int startLine = node.LocationSpan.StartLine;

                List<Node> nodesByStart = null;

                if (!mDeclarationsByFirstLine.TryGetValue(startLine, out nodesByStart))
                {
                    nodesByStart = new List<Node>();
                    mDeclarationsByFirstLine[startLine] = nodesByStart;
                }

                nodesByStart.Add(node);
            }
        }

        void InitializeDeclarationsByLastLineCache()
        {
            foreach (Node node in mDeclarations)
            {
                int endLine = node.LocationSpan.EndLine;

                List<Node> nodesByLine = null;

                if (!mDeclarationsByLastLine.TryGetValue(endLine, out nodesByLine))
                {
                    nodesByLine = new List<Node>();
                    mDeclarationsByLastLine[endLine] = nodesByLine;
                }

                nodesByLine.Add(node);
            }
        }

        /// <summary>
        /// A comment counts as included when its offsets fall within a node. For a container kind
        /// with children, that range stops at the first child's start. Example: for a class
        /// spanning 100..500 whose first child starts at 150, a comment at 120..130 is included by
        /// the class, while one at 200..210 is not (a member may still include it).
        /// </summary>
        bool IsCommentIncludedInNode(Comment comment)
        {
            foreach(Node node in mDeclarations)
            {
                if (comment.Extent.Start.Offset < node.Start)
                    continue;

                int end = node.End;

                if (Tree.ContainerKinds.Contains(node.CursorKind) && 
                    node.Children.Count > 0)
                    end = node.Children[0].Start;

                if (comment.Extent.End.Offset > end)
                    continue;

                return true;
            }

            return false;
        }

        /// <summary>
        /// The chosen node's End only grows to the comment's end and never shrinks.
        /// </summary>
        bool TryAttachTrailingComment(Comment comment)
        {
            int commentStart = GetCommentLocationSpan(comment).StartLine;

            List<Node> nodesByLastLine = null;

            if (!mDeclarationsByLastLine.TryGetValue(
                    commentStart, out nodesByLastLine))
                return false;

            Node nodeByTrailingComment = 
                GetNearestNodeToTrailingComment(nodesByLastLine, comment);

            if (nodeByTrailingComment == null)
                return false;

            nodeByTrailingComment.End = 
                Math.Max(comment.Extent.End.Offset, nodeByTrailingComment.End);

            return true;
        }

        /// <summary>
        /// Returns the first node whose end lies past the comment's start; otherwise returns the
        /// node ending latest on that line. For nodes ending at 40 and 55 and a comment starting at
        /// 60, the node ending at 55 is chosen.
        /// </summary>
        Node GetNearestNodeToTrailingComment(List<Node> nodeList, Comment comment)
        {
            Node result = null;

            foreach(Node node in nodeList)
            {
                if (node.End > comment.Extent.Start.Offset)
                    return node;

                if (result == null || node.End > result.End)
                    result = node;
            }

            return result;
        }

        /// <summary>
        /// Mirror of the trailing case: the chosen node's Start only moves back to the comment's
        /// start and never moves forward.
        /// </summary>
        bool TryAttachLeadingComment(Comment comment)
        {
            int commentEnd = GetCommentLocationSpan(comment).EndLine;

            List<Node> nodesByFirstLine = null;

            if (!mDeclarationsByFirstLine.TryGetValue(
                    commentEnd, out nodesByFirstLine))
                return false;

            Node nodeByLeadingComment =
                GetNearestNodeToLeadingComment(nodesByFirstLine, comment);

            if (nodeByLeadingComment == null)
                return false;

            nodeByLeadingComment.Start = 
                Math.Min(comment.Extent.Start.Offset, nodeByLeadingComment.Start);

            return true;
        }

        /// <summary>
        /// Only nodes starting at or after the comment's end are considered, and the earliest of
        /// them is chosen. Returns null when every node on that line starts before the comment
        /// ends.
        /// </summary>
        Node GetNearestNodeToLeadingComment(List<Node> nodeList, Comment comment)
        {
            Node result = null;

            foreach (Node node in nodeList)
            {
                if (node.Start < comment.Extent.End.Offset)
                    continue;

                if (result == null || node.Start < result.Start)
                    result = node;
            }

            return result;
        }

        /// <summary>
        /// Shifts Clang's one-based lines and columns down by one, so the line numbers are compared
        /// with the node LocationSpan lines held in the caches.
        /// </summary>
        LocationSpan GetCommentLocationSpan(Comment comment)
        {
            return new LocationSpan(
                comment.Extent.Start.Line - 1, comment.Extent.Start.Column - 1,
                comment.Extent.End.Line - 1, comment.Extent.End.Column - 1);
        }

        IList<Node> mDeclarations;
        Dictionary<int, List<Node>> mDeclarationsByFirstLine;
        Dictionary<int, List<Node>> mDeclarationsByLastLine;
    }
}
