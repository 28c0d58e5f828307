/*
 * Orders repositories for tables: nulls first, then live repositories before deleted ones, then by
 * name. Both interface implementations route to one static method.
 */
using System.Collections.Generic;
using System.Collections;

using Codice.CM.Common;

namespace PlasticGui
{
    public class RepositoryNameComparer : IComparer, IComparer<RepositoryInfo>
    {
        int IComparer<RepositoryInfo>.Compare(RepositoryInfo x, RepositoryInfo y)
        {
            return Compare(x, y);
        }

        int IComparer.Compare(object x, object y)
        {
            // Objects that are not RepositoryInfo become null through the as cast, so they sort
            // first.
            return Compare(x as RepositoryInfo, y as RepositoryInfo);
        }

        static int Compare(RepositoryInfo repInfX, RepositoryInfo repInfY)
        {
            if (repInfX == null && repInfY == null)
                return 0;

            if (repInfX == null)
                return -1;

            if (repInfY == null)
                return 1;

            bool isRepInfXDeleted = RepositoryInfo.IsDeleted(repInfX);
            bool isRepInfYDeleted = RepositoryInfo.IsDeleted(repInfY);

            if (isRepInfXDeleted && !isRepInfYDeleted)
                return 1;

            if (!isRepInfXDeleted && isRepInfYDeleted)
                return -1;

            // String.CompareTo applies the current culture's rules.
            return repInfX.Name.CompareTo(repInfY.Name);
        }
    }
}
