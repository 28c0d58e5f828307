// Stand-in for ArgumentsCheck of the client core (Codice.Client.Common): checks of the names the user types.
using System;

using Codice.CM.Common;

namespace Codice.Client.Common
{
    public static class ArgumentsCheck
    {
        public static void CheckFieldSize(string value, string field, int maxChars)
        {
            if (value.Length > maxChars)
                throw new ArgumentException(string.Format(
                    "The {0} can't be longer than {1} characters.", field, maxChars));
        }

        public static void CheckRepositoryName(string name, string field)
        {
            CheckObjectName(name, field);
        }

        public static void CheckRepSpec(string repSpec, string field)
        {
            try
            {
                RepositorySpec.Parse(repSpec);
            }
            catch (FormatException ex)
            {
                throw new ArgumentException(string.Format("Wrong {0}: {1}", field, ex.Message));
            }
        }

        public static void CheckLabelName(string name, string field)
        {
            CheckObjectName(name, field);
        }

        public static void CheckObjectName(string name, string field)
        {
            if (name.Trim().Length == 0 || name.IndexOfAny(INVALID_NAME_CHARS) != -1)
                throw new ArgumentException(string.Format(
                    "The {0} '{1}' is not valid: it can't be empty nor contain any of @ # / \\ : \" ? '",
                    field, name));
        }

        static readonly char[] INVALID_NAME_CHARS = new char[] { '@', '#', '/', '\\', ':', '"', '?', '\'', '\n', '\r', '\t' };
    }
}
