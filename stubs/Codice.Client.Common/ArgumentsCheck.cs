// Stand-in for ArgumentsCheck of the client core (Codice.Client.Common): checks of object names given by the user.
using System;

namespace Codice.Client.Common
{
    public static class ArgumentsCheck
    {
        public static void CheckFieldSize(string value, string field, int maxChars)
        {
            if (value != null && value.Length > maxChars)
                throw new ArgumentException(string.Format(
                    "The {0} can't be longer than {1} characters.", field, maxChars));
        }

        public static void CheckRepositoryName(string name, string field)
        {
            CheckChars(name, field, REPOSITORY_NAME_INVALID_CHARS);

            if (name.StartsWith("/", StringComparison.Ordinal) || name.EndsWith("/", StringComparison.Ordinal))
                throw new ArgumentException(string.Format(
                    "The {0} can't start or end with '/'.", field));
        }

        public static void CheckSecuredPathName(string path)
        {
            if (!path.StartsWith("/", StringComparison.Ordinal) || path.IndexOfAny(INVALID_PATH_CHARS) != -1)
                throw new ArgumentException(string.Format(
                    "The secured path '{0}' is not valid: it must start with / and can't contain any of : \" ? *", path));
        }

        public static void CheckObjectName(string name, string field)
        {
            CheckChars(name, field, OBJECT_NAME_INVALID_CHARS);
        }

        public static void CheckLabelName(string name, string field)
        {
            CheckChars(name, field, OBJECT_NAME_INVALID_CHARS);
        }

        public static void CheckRepSpec(string repSpec, string field)
        {
            string[] parts = repSpec.Split('@');
            CheckRepositoryName(parts[0], field);

            if (parts.Length > 3 || (parts.Length > 1 && parts[parts.Length - 1].Length == 0))
                throw new ArgumentException(string.Format("The {0} '{1}' is not valid.", field, repSpec));
        }

        static void CheckChars(string name, string field, string invalidChars)
        {
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentException(string.Format("The {0} can't be empty.", field));

            int index = name.IndexOfAny(invalidChars.ToCharArray());
            if (index >= 0)
                throw new ArgumentException(string.Format(
                    "The {0} can't contain the character '{1}'.", field, name[index]));
        }

        static readonly char[] INVALID_PATH_CHARS = new char[] { ':', '"', '?', '*', '\n', '\r', '\t' };

        const string OBJECT_NAME_INVALID_CHARS = "@#/\\:\"?'\n\r\t";
        const string REPOSITORY_NAME_INVALID_CHARS = "@#\\:\"?'*<>|\n\r\t";
    }
}
