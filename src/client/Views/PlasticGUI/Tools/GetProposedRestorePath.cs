/*
 * Proposes a free restore location under the nearest existing ancestor directory of restorePath,
 * adding a numeric suffix while the path is in use.
 */
using System.IO;

using Codice.Client.Common;

namespace PlasticGui.WorkspaceWindow
{
  public static class GetProposedRestorePath
  {
    public static string For(string restorePath)
    {
      string proposedPath = Path.Combine(
          GetExistingRestoreParentPath(restorePath), Path.GetFileName(restorePath));

      string newRestorePath = proposedPath;
      int count = 2;

      while (ValidateRestorePath.IsPathAlreadyUsed(newRestorePath))
      {
        string parentPath = Path.GetDirectoryName(newRestorePath);
        // The suffix is built from the original name each time, so "f.txt" tries "f_2.txt" and
        // then "f_3.txt", never "f_2_3.txt".
        string newName = Path.GetFileNameWithoutExtension(restorePath) + "_" + count + Path.GetExtension(restorePath);

        newRestorePath = Path.Combine(parentPath, newName);
        count++;
      }

      return newRestorePath;
    }

    static string GetExistingRestoreParentPath(string restorePath)
    {
      string parentPath = restorePath;

      // The loop always steps up at least once, starting from restorePath's own parent.
      do
      {
        parentPath = PathHelper.GetParentPath(parentPath);
      } while (!Directory.Exists(parentPath));

      return parentPath;
    }
  }
}
