/*
 * Appends "#", the changeset id and the extension again, so "a.cs" with id 5 gives "a.cs#5.cs".
 */
using System.IO;

namespace PlasticGui.WorkspaceWindow
{
  public static class DefaultRevisionName
  {
    public static string Get(string name, long csetId)
    {
      string ext = Path.GetExtension(name);

      return string.Format("{0}#{1}{2}", name, csetId, ext);
    }
  }
}
