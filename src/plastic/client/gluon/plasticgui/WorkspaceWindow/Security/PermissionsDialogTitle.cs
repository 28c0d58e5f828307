/*
 * Builds the permissions dialog title by putting a spec string for the target into a localized
 * template, and picks the explanation text. The spec is chosen from the cm path first, then the
 * server flag, then the object's exact runtime type; any other type yields an empty spec.
 */
using Codice.CM.Common;
using Codice.Client.Common;

namespace PlasticGui.WorkspaceWindow.Security
{
  public static class PermissionsDialogTitle
  {
    public static string GetTitle(
        RepositorySpec repSpec, ObjectInfo objectInfo, string cmPath,
        bool showRepositoryServerPermissions)
    {
      return string.Format(
          PlasticLocalization.GetString(
              PlasticLocalization.Name.PermissionsFor),
          GetObjectSpecForDisplay(
              repSpec, objectInfo, cmPath,
              showRepositoryServerPermissions));
    }

    public static string GetExplanation(bool isPathPermissions)
    {
      if (isPathPermissions)
        return PlasticLocalization.GetString(PlasticLocalization.Name.PathPermissionFormExplanation);

      return PlasticLocalization.GetString(PlasticLocalization.Name.ConfigureObjectPermissions);
    }

    static string GetObjectSpecForDisplay(
        RepositorySpec repSpec, ObjectInfo objectInfo, string cmPath,
        bool showRepositoryServerPermissions)
    {
      // Example: cmPath "/src" in repository "code" gives "path:/src@rep:code@repserver:" followed
      // by the server's display form.
      if (!string.IsNullOrEmpty(cmPath))
        return GetForPath(repSpec, cmPath);

      if (showRepositoryServerPermissions)
      {
        return "repserver:" +
            ResolveServer.ToDisplayString(repSpec.Server);
      }

      // GetType() equality matches exact types only, so subclasses are not matched;
      // MarkerExtendedInfo is listed explicitly next to MarkerInfo.
      if (objectInfo.GetType() == typeof(RepositoryInfo))
      {
        RepositoryInfo repInfo = (RepositoryInfo)objectInfo;

        return "rep:" + repInfo.Name + "@" +
            GetCompleteRepositoryServerSpec(repSpec.Server);
      }

      if (objectInfo.GetType() == typeof(BranchInfo))
      {
        BranchInfo brInfo = (BranchInfo)objectInfo;

        return "br:" + brInfo.Name + "@" +
            GetCompleteRepositorySpec(repSpec);
      }

      if (objectInfo.GetType() == typeof(MarkerInfo) ||
          objectInfo.GetType() == typeof(MarkerExtendedInfo))
      {
        MarkerInfo markerInfo = (MarkerInfo)objectInfo;

        return "lb:" + markerInfo.Name + "@" +
            GetCompleteRepositorySpec(repSpec);
      }

      if (objectInfo.GetType() == typeof(AttributeInfo))
      {
        AttributeInfo attInfo = (AttributeInfo)objectInfo;

        return "att:" + attInfo.Name + "@" +
            GetCompleteRepositorySpec(repSpec);
      }

      return string.Empty;
    }

    static string GetForPath(RepositorySpec repSpec, string cmPath)
    {
      return "path:" + cmPath + "@" +
        GetCompleteRepositorySpec(repSpec);
    }

    static string GetCompleteRepositorySpec(RepositorySpec repSpec)
    {
      return "rep:" + repSpec.Name + "@" +
          GetCompleteRepositoryServerSpec(repSpec.Server);
    }

    static string GetCompleteRepositoryServerSpec(string serverName)
    {
      return "repserver:" +
          ResolveServer.ToDisplayString(serverName);
    }
  }
}
