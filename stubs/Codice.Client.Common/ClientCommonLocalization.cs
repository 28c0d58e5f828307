// Stand-in for ClientCommonLocalization of the client core (Codice.Client.Common): the client core's texts used here.
using System.Collections.Generic;

namespace Codice.Client.Common
{
    public static class ClientCommonLocalization
    {
        public enum Name
        {
            ChangelistNameIsReserved,
            ChangelistNameAlreadyExists
        }

        public static string GetString(Name name, params object[] args)
        {
            return string.Format(mTexts[name], args);
        }

        static readonly Dictionary<Name, string> mTexts = new Dictionary<Name, string>
        {
            { Name.ChangelistNameIsReserved, "The name '{0}' is reserved for a changelist of the system." },
            { Name.ChangelistNameAlreadyExists, "A changelist named '{0}' already exists." }
        };
    }
}
