/*
 * Orders update error messages for a table column. Only the path column has an order, which
 * compares paths case-insensitively under the invariant culture; any other key treats all messages
 * as equal.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using Codice.CM.Common;
using PlasticGui;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer.Update
{
    public class ErrorMessageComparer : IComparer<ErrorMessage>
    {
        public ErrorMessageComparer(string key)
        {
            mKey = key;
        }

        int IComparer<ErrorMessage>.Compare(
            ErrorMessage x, ErrorMessage y)
        {
            if (x == null && y == null)
                return 0;

            // A single null gives 1 whether it is x or y.
            if (x == null || y == null)
                return 1;

            // The key is matched against the localized column title, so it must be the header text
            // in the current language.
            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.PathColumn))
                return mTextComparer.Compare(x.Path, y.Path);

            return 0;
        }

        string mKey;
        IComparer mTextComparer = new CaseInsensitiveComparer(CultureInfo.InvariantCulture);
    }
}
