/*
 * Orders repository specs by display string, case-insensitively with invariant culture rules, so
 * "Alpha" and "alpha" compare equal; null specs sort after all others.
 */
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.Client.Common;

namespace PlasticGui
{
    public class RepositoryComparer : IComparer<RepositorySpec>
    {
        public int Compare(RepositorySpec x, RepositorySpec y)
        {
            if (x == null && y == null)
                return 0;

            if (x == null)
                return 1;

            if (y == null)
                return -1;

            return String.Compare(x.ToDisplayString(), y.ToDisplayString(),
                    true, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
