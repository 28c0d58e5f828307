// Stand-in for ClientCommonLocalization of the client core (Codice.Client.Common): its texts, in English.
using System.Collections.Generic;

namespace Codice.Client.Common
{
    public static class ClientCommonLocalization
    {
        public enum Name
        {
            ChangelistNameAlreadyExists,
            ChangelistNameIsReserved
        }

        public static string GetString(Name name, params object[] args)
        {
            return string.Format(mTexts[name], args);
        }

        static readonly Dictionary<Name, string> mTexts = new Dictionary<Name, string>()
        {
            { Name.ChangelistNameAlreadyExists, "A changelist named '{0}' already exists." },
            { Name.ChangelistNameIsReserved, "'{0}' is a reserved changelist name." },
        };
    }
}
