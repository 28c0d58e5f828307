// Stand-in for SelectedItemsCache of the client core (Codice.Client.GameUI.Update): the items a partial update is for.
using System.Collections.Generic;
using System.IO;

namespace Codice.Client.GameUI.Update
{
    public class SelectedItemsCache
    {
        public SelectedItemsCache(List<string> selectedPaths)
        {
            mSelectedPaths = selectedPaths.ConvertAll(path => Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar));
        }

        public bool IsSelected(string path)
        {
            foreach (string selected in mSelectedPaths)
            {
                if (path == selected || path.StartsWith(selected + Path.DirectorySeparatorChar))
                    return true;
            }

            return false;
        }

        readonly List<string> mSelectedPaths;
    }
}
