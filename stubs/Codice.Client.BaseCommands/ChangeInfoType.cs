// Stand-in for ChangeInfoType of the client core (Codice.Client.BaseCommands), which is not part of this project.
using System;

using Codice.CM.Common;

namespace Codice.Client.BaseCommands
{
    public static class ChangeInfoType
    {
        public static bool IsControlled(ChangeInfo changeInfo)
        {
            return !Has(changeInfo, ChangeTypes.Private | ChangeTypes.Ignored);
        }

        public static bool IsLocalChange(ChangeInfo changeInfo)
        {
            return Has(changeInfo, ChangeTypes.Changed | ChangeTypes.LocallyDeleted | ChangeTypes.MovedChanged);
        }

        public static bool IsXLink(ChangeInfo changeInfo)
        {
            return changeInfo.IsXlink;
        }

        public static bool IsUnresolvedXLink(ChangeInfo changeInfo)
        {
            return changeInfo.IsXlink && changeInfo.ClientXLink != null && changeInfo.ClientXLink.IsUnresolved;
        }

        public static bool IsHiddenChanged(ChangeInfo changeInfo)
        {
            return Has(changeInfo, ChangeTypes.HiddenChanged);
        }

        public static bool IsMoved(ChangeInfo changeInfo)
        {
            return Has(changeInfo, ChangeTypes.Moved | ChangeTypes.MovedChanged);
        }

        public static bool IsIgnored(ChangeInfo changeInfo)
        {
            return Has(changeInfo, ChangeTypes.Ignored);
        }

        public static bool IsPrivate(ChangeInfo changeInfo)
        {
            return Has(changeInfo, ChangeTypes.Private);
        }

        public static string GetType(ChangeInfo changeInfo)
        {
            if (changeInfo.IsXlink)
                return "xlink";

            return changeInfo.IsDirectory ? "dir" : "file";
        }

        static bool Has(ChangeInfo changeInfo, ChangeTypes types)
        {
            return (changeInfo.ChangeTypes & types) != 0;
        }

        // Files under version control have revisions to compare; directories, xlinks and private files have none.
        public static bool HasDiffInfo(ChangeInfo changeInfo)
        {
            return !changeInfo.IsDirectory && !changeInfo.IsXlink && IsControlled(changeInfo);
        }

        public static bool IsAdded(ChangeInfo changeInfo)
        {
            return Has(changeInfo, ChangeTypes.Added);
        }

        public static bool IsDeleted(ChangeInfo changeInfo)
        {
            return Has(changeInfo, ChangeTypes.Deleted | ChangeTypes.LocallyDeleted);
        }

        public static bool IsCopied(ChangeInfo changeInfo)
        {
            return Has(changeInfo, ChangeTypes.Copy);
        }
    }
}
