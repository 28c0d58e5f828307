/*
 * Defines the sort orders for path search results, security members and SEIDs, nullable dates, and
 * configuration tree nodes. Each comparer applies its tie-breakers in a fixed order and moves to
 * the next one only when the previous one yields 0, so earlier checks dominate. The non-generic
 * comparers handle nulls before dereferencing, treating null as the smallest value. The two
 * security comparers put the everyone entry first and the owner second, and only then compare
 * names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using Codice.Client.Common;
using Codice.CM.Common;
using Codice.Client.BaseCommands;
using Codice.Client.Common.GameUI;

namespace PlasticGui
{
    public class PathSearchResultComparer : IComparer<PathSearchResult>
    {
        /// <summary>
        /// When the directory flags tie, names are compared case-insensitively in the invariant
        /// culture, and then full paths, so results that share a name are ordered by location.
        /// </summary>
        public int Compare(PathSearchResult x, PathSearchResult y)
        {
            //first compare by type, then by name, then by full path

            int dirComparison = mBoolComparer.Compare(x.IsDirectory, y.IsDirectory);
            if (dirComparison != 0)
                return dirComparison;

            int nameComparison = mTextComparer.Compare(x.Name, y.Name);
            if (nameComparison != 0)
                return nameComparison;

            return mTextComparer.Compare(x.FullPath, y.FullPath);
        }

        private IComparer mBoolComparer = new BoolComparer();
        private IComparer mTextComparer = new CaseInsensitiveComparer(
            CultureInfo.InvariantCulture);
    }

    public class SecurityMemberComparer : IComparer
    {
        public int Compare(Object x, Object y)
        {
            SecurityMember a = (SecurityMember)x;
            SecurityMember b = (SecurityMember)y;

            // A null member sorts before any non-null one, and two nulls are equal.
            if (a == null && b == null)
                return 0;

            if (a == null && b != null)
                return -1;

            if (a != null && b == null)
                return 1;

            // Matching is an exact, case-sensitive name comparison against the well-known
            // constants, so everyone and owner lead whatever their alphabetical position.
            bool isAEveryoneMember = a.Name == SEIDConsts.EVERYBODY_SEID_NAME;
            bool isBEveryoneMember = b.Name == SEIDConsts.EVERYBODY_SEID_NAME;
            if (isAEveryoneMember && !isBEveryoneMember)
                return -1;
            if (!isAEveryoneMember && isBEveryoneMember)
                return 1;

            bool isAOwner = a.Name == SEIDConsts.OWNER_SEID_NAME;
            bool isBOwner = b.Name == SEIDConsts.OWNER_SEID_NAME;
            if (isAOwner && !isBOwner)
                return -1;
            if (!isAOwner && isBOwner)
                return 1;

            // Any remaining members use String.CompareTo, which is culture-sensitive, unlike the
            // ordinal ignore-case comparison in SeidComparer.
            return a.Name.CompareTo(b.Name);
        }
    }

    public class SeidComparer : IComparer
    {
        public SeidComparer(string server)
        {
            mServer = server;
        }

        public int Compare(Object x, Object y)
        {
            SEID a = (SEID)x;
            SEID b = (SEID)y;

            if (a == null && b == null)
                return 0;

            if (a == null && b != null)
                return -1;

            if (a != null && b == null)
                return 1;

            // SEIDs are matched against the constants with Equals, not by name. After everyone and
            // owner, group SEIDs sort before non-group ones.
            bool isAEveryoneMember = a.Equals(SEIDConsts.EVERYBODY_SEID);
            bool isBEveryoneMember = b.Equals(SEIDConsts.EVERYBODY_SEID);
            if (isAEveryoneMember && !isBEveryoneMember)
                return -1;
            if (isBEveryoneMember && !isAEveryoneMember)
                return 1;

            bool isAOwner = a.Equals(SEIDConsts.OWNER_SEID);
            bool isBOwner = b.Equals(SEIDConsts.OWNER_SEID);
            if (isAOwner && !isBOwner)
                return -1;
            if (isBOwner && !isAOwner)
                return 1;

            if (a.IsGroup && !b.IsGroup)
                return -1;
            if (b.IsGroup && !a.IsGroup)
                return 1;

            // Printable names are resolved on every call, not cached, so a sort resolves the same
            // SEID many times. The final comparison ignores case and is ordinal.
            string aName = AclSeidName.GetPrintableSeidName(mServer, a);
            string bName = AclSeidName.GetPrintableSeidName(mServer, b);
            return string.Compare(aName, bName, StringComparison.OrdinalIgnoreCase);
        }

        readonly string mServer;
    }

    public class DateTimeComparer : IComparer
    {
        public int Compare(Object x, Object y)
        {
            // A boxed null unboxes to a DateTime? with no value, and a missing value sorts before
            // any date.
            DateTime? a = (DateTime?)x;
            DateTime? b = (DateTime?)y;

            if (!a.HasValue && !b.HasValue)
                return 0;

            if (!a.HasValue && b.HasValue)
                return -1;

            if (a.HasValue && !b.HasValue)
                return 1;

            return a.Value.CompareTo(b.Value);
        }
    }

    public class ConfigurationTreeNodeItemComparer : IComparer
    {
        public int Compare(Object x, Object y)
        {
            // Nulls are checked before the casts so that null nodes sort first without throwing.
            if (x == null && y == null)
                return 0;

            if (x == null)
                return -1;

            if (y == null)
                return 1;

            ConfigurationTreeNode a = (ConfigurationTreeNode)x;
            ConfigurationTreeNode b = (ConfigurationTreeNode)y;

            // Directories come before files, then non-private nodes before
            // PrivateConfigurationTreeNode instances, then names case-insensitively. The name
            // comparison uses the culture captured when the static comparer was created.
            if (a.IsDirectory && !b.IsDirectory)
                return -1;

            if (!a.IsDirectory && b.IsDirectory)
                return 1;

            if (!(a is PrivateConfigurationTreeNode)
                && b is PrivateConfigurationTreeNode)
                return -1;

            if (a is PrivateConfigurationTreeNode
                && !(b is PrivateConfigurationTreeNode))
                return 1;

            return mNameComparer.Compare(a.Name, b.Name);
        }

        static CaseInsensitiveComparer mNameComparer =
            new CaseInsensitiveComparer();
    }

    public class ConfigurationTreeNodeStatusComparer : IComparer
    {
        public int Compare(Object x, Object y)
        {
            if (x == null && y == null)
                return 0;

            if (x == null)
                return -1;

            if (y == null)
                return 1;

            ConfigurationTreeNode a = (ConfigurationTreeNode)x;
            ConfigurationTreeNode b = (ConfigurationTreeNode)y;

            // Directories still come first. Within each group, nodes order by Status's own
            // CompareTo, with no name tie-breaker.
            if (a.IsDirectory && !b.IsDirectory)
                return -1;

            if (!a.IsDirectory && b.IsDirectory)
                return 1;

            return a.Status.CompareTo(b.Status);
        }
    }
}
