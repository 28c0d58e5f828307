// Stand-in for the product's external parsers: finds the top-level brace blocks of a source file and their names.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ExternalParser
{
    static class DeclarationScanner
    {
        internal static List<Declaration> Scan(string code)
        {
            List<Declaration> result = new List<Declaration>();
            int start = 0;
            int blockStart = -1;
            int depth = 0;

            for (int i = 0; i < code.Length; i++)
            {
                int next;
                while (i < code.Length && (next = SkipCommentOrString(code, i)) != i)
                    i = next;

                if (i >= code.Length)
                    break;

                if (code[i] == '{' && depth++ == 0)
                    blockStart = i;

                if (code[i] != '}' || depth == 0 || --depth > 0)
                    continue;

                int end = code.IndexOf('\n', i);
                if (end == -1)
                    end = code.Length - 1;

                int firstLine = GetFirstLine(code, start, blockStart);
                if (result.Count > 0)
                    result[result.Count - 1].End = firstLine - 1;

                result.Add(BuildDeclaration(code.Substring(firstLine, blockStart - firstLine), firstLine, end));
                start = end + 1;
                i = end;
            }

            return result;
        }

        // A declaration starts at the first line of its header: the lines above the block up to a blank line,
        // a statement (;) or a directive (#include, <?php); the text before it is not the declaration's.
        static int GetFirstLine(string code, int start, int blockStart)
        {
            int result = System.Math.Max(start, code.LastIndexOf('\n', blockStart) + 1);

            while (result > start)
            {
                int previous = System.Math.Max(start, code.LastIndexOf('\n', result - 2) + 1);
                string line = code.Substring(previous, result - previous).Trim();

                if (line.Length == 0 || line.EndsWith(";") || line.StartsWith("#") || line.StartsWith("<?"))
                    break;

                result = previous;
            }

            return result;
        }

        static Declaration BuildDeclaration(string header, int start, int end)
        {
            Declaration result = new Declaration();
            result.Start = start;
            result.End = end;
            header = CommentRegex.Replace(header, string.Empty);

            Match keyword = KeywordRegex.Match(header);
            if (keyword.Success)
            {
                result.Type = keyword.Groups[1].Value;
                result.Name = keyword.Groups[2].Value;
                return result;
            }

            Match function = FunctionRegex.Match(header);
            result.Type = "function";
            result.Name = function.Success ? function.Groups[1].Value : string.Empty;
            return result;
        }

        static int SkipCommentOrString(string code, int i)
        {
            if (code[i] == '/' && i + 1 < code.Length && code[i + 1] == '/')
                return SkipTo(code, i + 2, "\n");

            if (code[i] == '/' && i + 1 < code.Length && code[i + 1] == '*')
                return SkipTo(code, i + 2, "*/");

            if (code[i] == '"' || code[i] == '\'')
                return SkipString(code, i);

            return i;
        }

        static int SkipTo(string code, int from, string end)
        {
            int index = code.IndexOf(end, from);
            return index == -1 ? code.Length : index + end.Length;
        }

        static int SkipString(string code, int i)
        {
            char quote = code[i];

            for (i++; i < code.Length && code[i] != quote && code[i] != '\n'; i++)
            {
                if (code[i] == '\\')
                    i++;
            }

            return i + 1;
        }

        static readonly Regex CommentRegex = new Regex(
            @"//[^\n]*|/\*.*?\*/", RegexOptions.Singleline);
        static readonly Regex KeywordRegex = new Regex(
            @"\b(class|interface|struct|union|enum|namespace|trait)\s+([A-Za-z_]\w*)");
        static readonly Regex FunctionRegex = new Regex(
            @"([A-Za-z_~]\w*)\s*\([^()]*\)[^(]*$");
    }
}
