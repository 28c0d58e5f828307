/*
 * Substitutes values into tool command templates. Pairs are kept in a Hashtable, so AddPair with a
 * key already present throws, as Hashtable.Add does. Placeholders may be written with # or @,
 * because every # in the template becomes @ before each @key is replaced by its value, which
 * leaves any # inside the values alone. MergeVariables adds the merge keys and strips an unfilled
 * result-encoding option.
 */
using System;
using System.Collections;

namespace Codice.CM.SemanticMerge
{
    public abstract class ToolVariables
    {
        public abstract void AddPair(string Var, string Value);
        public abstract string ReplaceVars(string s);
    }

    public class DiffVariables : ToolVariables
    {
        public const string SOURCE = "sourcefile";
        public const string DESTINATION = "destinationfile";
        public const string SOURCESYMBOLIC = "sourcesymbolic";
        public const string DESTINATIONSYMBOLIC = "destinationsymbolic";
        public const string FILETYPE = "filetype";
        public const string COMPARATIONMETHOD = "comparationmethod";
        public const string DEFAULTENCODING = "fileencoding";

        public override void AddPair(
            string Var, string Value)
        {
            mValues.Add(Var, Value);
        }

        public override string ReplaceVars(string s)
        {
            string result = GetExternalToolCommand(s);

            foreach (string key in mValues.Keys)
            {
                result = result.Replace(
                    "@" + key, (string)mValues[key]);
            }
            return result;
        }

        static string GetExternalToolCommand(string command)
        {
            return command.Replace('#', '@');
        }

        Hashtable mValues =
            new Hashtable();
    }

    public class MergeVariables : DiffVariables
    {
        public const string BASE = "basefile";
        public const string OUTPUT = "output";
        public const string BASESYMBOLIC = "basesymbolic";
        public const string RESULTENCODING = "resultencoding";

        public override string ReplaceVars(string s)
        {
            string result = base.ReplaceVars(s);

            // Example: -re="@resultencoding" is still in the command when no resultencoding pair
            // was added, and is then removed entirely.
            return RemoveResultEncodingVarIfNeeded(result);
        }

        string RemoveResultEncodingVarIfNeeded(string command)
        {
            string resultEncodingVar = string.Format("-re=\"@{0}\"", RESULTENCODING);

            return command.Replace(resultEncodingVar, string.Empty);
        }
    }
}
