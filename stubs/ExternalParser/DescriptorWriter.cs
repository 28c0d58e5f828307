// Stand-in for the product's external parsers: writes the declarations found as a descriptor, in the
// pipe-separated text the Java runner reads or in the YAML the other runners read; the text before the
// first declaration is the file's header.
using System.Collections.Generic;
using System.Text;

namespace ExternalParser
{
    static class DescriptorWriter
    {
        internal static string ToText(string code, List<Declaration> declarations)
        {
            StringBuilder result = new StringBuilder();
            int footerStart = GetFooterStart(declarations);

            result.AppendFormat("file | file | [] | {0} | [0,{1}] | [{2},{3}] | {4} | false\n",
                GetTextLocationSpan(code, 0, code.Length - 1), GetHeaderEnd(declarations),
                footerStart, code.Length - 1, declarations.Count);

            foreach (Declaration declaration in declarations)
            {
                string type = declaration.Type == "interface" ? "interface" : "class";

                result.AppendFormat("{0} | {1} | [] | {2} | [{3},{4}] | [{5},{4}] | 0\n",
                    type, declaration.Name,
                    GetTextLocationSpan(code, declaration.Start, declaration.End),
                    declaration.Start, declaration.End, declaration.End + 1);
            }

            return result.ToString();
        }

        internal static string ToYaml(string code, List<Declaration> declarations)
        {
            StringBuilder result = new StringBuilder();

            result.Append("---\ntype : file\nname : file\n");
            result.AppendFormat("locationSpan : {0}\n", GetYamlLocationSpan(code, 0, code.Length - 1));
            result.AppendFormat("footerSpan : [{0}, {1}]\n", GetFooterStart(declarations), code.Length - 1);
            result.Append("parsingErrorsDetected : false\n");

            if (declarations.Count > 0)
                result.Append("children :\n");

            // The YAML file node has no header: the text before the first declaration is a node of its own.
            if (GetHeaderEnd(declarations) >= 0)
            {
                result.Append("  - type : header\n    name : \"header\"\n");
                result.AppendFormat("    locationSpan : {0}\n", GetYamlLocationSpan(code, 0, GetHeaderEnd(declarations)));
                result.AppendFormat("    span : [0, {0}]\n", GetHeaderEnd(declarations));
            }

            foreach (Declaration declaration in declarations)
            {
                result.AppendFormat("  - type : {0}\n", declaration.Type);
                result.AppendFormat("    name : \"{0}\"\n", declaration.Name);
                result.AppendFormat("    locationSpan : {0}\n",
                    GetYamlLocationSpan(code, declaration.Start, declaration.End));
                result.AppendFormat("    span : [{0}, {1}]\n", declaration.Start, declaration.End);
            }

            return result.ToString();
        }

        static int GetHeaderEnd(List<Declaration> declarations)
        {
            return declarations.Count == 0 ? -1 : declarations[0].Start - 1;
        }

        static int GetFooterStart(List<Declaration> declarations)
        {
            return declarations.Count == 0 ? 0 : declarations[declarations.Count - 1].End + 1;
        }

        static string GetTextLocationSpan(string code, int start, int end)
        {
            return string.Format("[{0}:{1},{2}:{3}]",
                GetLine(code, start), GetColumn(code, start),
                GetLine(code, end), GetColumn(code, end));
        }

        static string GetYamlLocationSpan(string code, int start, int end)
        {
            return string.Format("{{start: [{0}, {1}], end: [{2}, {3}]}}",
                GetLine(code, start), GetColumn(code, start),
                GetLine(code, end), GetColumn(code, end));
        }

        static int GetLine(string code, int offset)
        {
            int line = 1;

            for (int i = 0; i < offset && i < code.Length; i++)
            {
                if (code[i] == '\n')
                    line++;
            }

            return line;
        }

        static int GetColumn(string code, int offset)
        {
            if (offset <= 0)
                return 0;

            int lineStart = code.LastIndexOf('\n', System.Math.Min(offset, code.Length) - 1) + 1;
            return offset - lineStart;
        }
    }
}
