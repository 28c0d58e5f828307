/*
 * Turns lists of selected paths, Gluon incoming changes, merge changes or diff entries into one
 * string with a path per line. Each method returns an empty string for an empty list, appends one
 * line per item in list order, and trims the final line break. With relativePath set, paths become
 * workspace-relative. Otherwise incoming, merge and diff paths are expanded to full workspace
 * paths, while selected paths are used unchanged.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

using Codice.Client.Common;

using GluonIncomingChanges =
    PlasticGui.Gluon.WorkspaceWindow.Views.IncomingChanges.IncomingChangeInfo;
using PlasticGui.WorkspaceWindow.Merge;
using PlasticGui.WorkspaceWindow.Diff;

namespace PlasticGui.WorkspaceWindow
{
  public static class GetFilePathList
  {
    public static string FromSelectedPaths(
        List<string> selectedPaths, bool relativePath, string workspacePath)
    {
      if (selectedPaths.Count == 0)
        return string.Empty;

      StringBuilder differencesString = new StringBuilder();

      foreach (string selectedPath in selectedPaths)
      {
        // Only the relative case converts a selected path, using workspacePath as the base.
        differencesString.AppendLine(
            relativePath ?
            WorkspacePath.GetWorkspaceRelativePath(workspacePath, selectedPath) :
            selectedPath);
      }

      // TrimEnd removes all trailing CR and LF characters, so only the last path loses its line
      // ending. For example, two paths give "a", a newline, then "b".
      return differencesString.ToString().TrimEnd(new char[] { '\r', '\n' });
    }

    public static string FromIncomingChangeInfos(
        List<GluonIncomingChanges> incomingChangeInfos,
        bool relativePath,
        string workspacePath)
    {
      if (incomingChangeInfos.Count == 0)
        return string.Empty;

      StringBuilder differencesString = new StringBuilder();

      foreach (GluonIncomingChanges incomingChangeInfo in incomingChangeInfos)
      {
        // Incoming change paths are converted with the platform directory separator, and
        // workspacePath is used only for the full-path form.
        string path = incomingChangeInfo.GetPath();
        differencesString.AppendLine(
            relativePath ?
            WorkspacePath.GetWorkspaceRelativePathFromCmPath(path, Path.DirectorySeparatorChar) :
            WorkspacePath.GetWorkspacePathFromCmPath(
                workspacePath, path, Path.DirectorySeparatorChar));
      }

      return differencesString.ToString().TrimEnd(new char[] { '\r', '\n' });
    }

    public static string FromMergeChangeInfos(
      List<MergeChangeInfo> mergeChangeInfos,
      bool relativePath,
      string workspacePath)
    {
      if (mergeChangeInfos.Count == 0)
        return string.Empty;

      StringBuilder differencesString = new StringBuilder();

      foreach (MergeChangeInfo incomingChangeInfo in mergeChangeInfos)
      {
        string path = incomingChangeInfo.GetPath();
        differencesString.AppendLine(
            relativePath ?
              WorkspacePath.GetWorkspaceRelativePathFromCmPath(path, Path.DirectorySeparatorChar) :
              WorkspacePath.GetWorkspacePathFromCmPath(
                  workspacePath, path, Path.DirectorySeparatorChar));
      }

      return differencesString.ToString().TrimEnd(new char[] { '\r', '\n' });
    }

    public static string FromClientDiffInfos(
      List<ClientDiffInfo> clientDiffInfos,
      bool relativePath,
      string workspacePath)
    {
      if (clientDiffInfos.Count == 0)
        return string.Empty;

      StringBuilder differencesString = new StringBuilder();

      foreach (ClientDiffInfo clientDiffInfo in clientDiffInfos)
      {
        // Diff entries take their path from GetPathStringForCopy, then go through the same
        // conversion as incoming and merge changes.
        string path = clientDiffInfo.GetPathStringForCopy();
        differencesString.AppendLine(
            relativePath ?
                WorkspacePath.GetWorkspaceRelativePathFromCmPath(path, Path.DirectorySeparatorChar) :
                WorkspacePath.GetWorkspacePathFromCmPath(
                    workspacePath, path, Path.DirectorySeparatorChar));
      }

      return differencesString.ToString().TrimEnd(new char[] { '\r', '\n' });
    }
  }
}
