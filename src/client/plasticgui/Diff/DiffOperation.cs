/*
 * Opens a diff of two file versions, either in an image viewer supplied by the caller or through
 * the configured diff tool. Each public entry point follows the same two-step pattern. A first
 * delegate, run through a ThreadWaiter, resolves revision specs, symbolic names and the extension
 * into a DiffInfo stored in a local that both delegates share. A second delegate, run after the
 * first finishes, hides any progress display, shows the exception if one occurred, and otherwise
 * passes the DiffInfo to LaunchDifferences. The IsApplicable methods let callers decide beforehand
 * whether a diff can be offered for a change.
 */
using System.IO;

using Codice.Client.BaseCommands;
using Difference = Codice.CM.Common.Merge.Difference;
using Codice.Client.Commands;
using Codice.Client.Commands.Merge;
using Codice.Client.Commands.WkTree;
using Codice.Client.Common;
using Codice.Client.Common.Threading;

using Codice.CM.Client.Differences;
using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.CM.Common.Mount;
using PlasticGui.Diff;
using PlasticGui.PreferencesWindow;

namespace PlasticGui.WorkspaceWindow.Diff
{
    public static class DiffOperation
    {
        /// <summary>
        /// Supplied by a view that can show image differences itself; LaunchDifferences calls
        /// IsImageExtension on both sides' file names before handing over the DiffInfo.
        /// </summary>
        public interface IImageDiffLauncher
        {
            bool IsImageExtension(string fileName);
            void LaunchDifferences(DiffInfo diffInfo);
        }

        /// <summary>
        /// Launches straight from an already built DiffInfo, with no background work and no
        /// progress display.
        /// </summary>
        public static void DiffWithPrevious(
            DiffInfo diffInfo,
            IToolLauncher xDiffLauncher,
            IImageDiffLauncher imageDiffLauncher)
        {
            LaunchDifferences(
                diffInfo,
                xDiffLauncher,
                imageDiffLauncher);
        }

        /// <summary>
        /// Builds the DiffInfo from a single revision spec plus a symbolic name, the default path
        /// and its extension, with progress shown while revisions download; progressControls is
        /// used without a null check here.
        /// </summary>
        public static void DiffWithPrevious(
            WorkspaceInfo wkInfo,
            RepositorySpec repSpec,
            string defaultPath,
            string pathForEdition,
            long revId,
            long itemId,
            long csetId,
            IProgressControls progressControls,
            IToolLauncher xDiffLauncher,
            IImageDiffLauncher imageDiffLauncher)
        {
            // Written by the first delegate and read by the second; it stays null if the first
            // throws, which is why the exception check comes before any use.
            DiffInfo diffInfo = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);

            progressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.DownloadingRevisions));

            waiter.Execute(
                delegate {
                    // Asks which revision of the item the workspace currently has loaded.
                    long changesetItemId = Plastic.API.GetLoadedRevisionId(wkInfo, repSpec, itemId);

                    // When the workspace holds exactly revision revId and an editable path was
                    // given, the file at pathForEdition is diffed instead of a repository copy of
                    // that revision; otherwise the revision is fetched by its id.
                    string rightSpec = changesetItemId == revId && !string.IsNullOrEmpty(pathForEdition) ?
                        pathForEdition : RevisionSpecResolver.GetRevSpecBasedOnId(repSpec, revId);

                    // For defaultPath "/src/a.cs" and csetId 12 this gives "rev:/src/a.cs#cs:12".
                    string symbolicName = GetPathSymbolicName(defaultPath, csetId);

                    // Path.GetExtension returns ".cs" for that path, or an empty string when the
                    // path has no extension.
                    string ext = Path.GetExtension(defaultPath);

                    diffInfo = Plastic.API.GetDiffInfo(
                        rightSpec, symbolicName, defaultPath, ext, wkInfo);
                },
                delegate {
                    // Progress is hidden before the exception check, so it is cleared on failure
                    // as well as on success.
                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    LaunchDifferences(
                        diffInfo,
                        xDiffLauncher,
                        imageDiffLauncher);
                });
        }

        /// <summary>
        /// Overload without progress display: it passes null for both changedForMoved and
        /// progressControls, and the full overload checks both for null before use.
        /// </summary>
        public static void DiffWorkspaceContent(
            WorkspaceInfo wkInfo,
            ChangeInfo changeInfo,
            IToolLauncher xDiffLauncher,
            IImageDiffLauncher imageDiffLauncher)
        {
            DiffWorkspaceContent(
                wkInfo,
                changeInfo,
                null,
                null,
                xDiffLauncher,
                imageDiffLauncher);
        }

        /// <summary>
        /// Same as the full overload, but with no moved-change counterpart.
        /// </summary>
        public static void DiffWorkspaceContent(
            WorkspaceInfo wkInfo,
            ChangeInfo changeInfo,
            IProgressControls progressControls,
            IToolLauncher xDiffLauncher,
            IImageDiffLauncher imageDiffLauncher)
        {
            DiffWorkspaceContent(wkInfo, changeInfo, null,
                progressControls, xDiffLauncher, imageDiffLauncher);
        }

        /// <summary>
        /// Diffs a pending workspace change. When changedForMoved is given, it is passed to
        /// GetDiffInfo together with changeInfo. progressControls may be null.
        /// </summary>
        public static void DiffWorkspaceContent(
            WorkspaceInfo wkInfo,
            ChangeInfo changeInfo,
            ChangeInfo changedForMoved,
            IProgressControls progressControls,
            IToolLauncher xDiffLauncher,
            IImageDiffLauncher imageDiffLauncher)
        {
            DiffInfo diffInfo = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);

            // Progress is shown only when a control was supplied; the completion delegate checks
            // the same condition before hiding it.
            if (progressControls != null)
                progressControls.ShowProgress(
                    PlasticLocalization.GetString(PlasticLocalization.Name.DownloadingRevisions));

            waiter.Execute(
                delegate {
                    diffInfo = Plastic.API.GetDiffInfo(
                        wkInfo, changeInfo, changedForMoved);
                },
                delegate {
                    if (progressControls != null)
                        progressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    LaunchDifferences(
                        diffInfo,
                        xDiffLauncher,
                        imageDiffLauncher);
                });
        }

        /// <summary>
        /// Diffs one entry of a client diff list within the given mount, with no progress display.
        /// </summary>
        public static void DiffClientDiff(
            WorkspaceInfo wkInfo,
            MountPoint mount,
            Difference diff,
            IToolLauncher xDiffLauncher,
            IImageDiffLauncher imageDiffLauncher)
        {
            DiffInfo diffInfo = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);

            waiter.Execute(
                delegate {
                    diffInfo = Plastic.API.GetDiffInfo(
                        wkInfo, mount, diff);
                },
                delegate {
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    LaunchDifferences(
                        diffInfo,
                        xDiffLauncher,
                        imageDiffLauncher);
                });
        }

        /// <summary>
        /// Diffs two known revisions. When isIncomingChanges is set, the right side's label gets
        /// the localized incoming suffix after GetDiffInfo returns and before the launch.
        /// </summary>
        public static void DiffRevisions(
            WorkspaceInfo wkInfo,
            RepositorySpec repSpec,
            RevisionInfo leftRev,
            RevisionInfo rightRev,
            string leftDefaultPath,
            string rightDefaultPath,
            bool isIncomingChanges,
            IToolLauncher xDiffLauncher,
            IImageDiffLauncher imageDiffLauncher)
        {
            DiffInfo diffInfo = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);

            waiter.Execute(
                delegate {
                    diffInfo = Plastic.API.GetDiffInfo(
                        wkInfo, repSpec, leftRev, rightRev, leftDefaultPath, rightDefaultPath);

                    if (!isIncomingChanges)
                        return;

                    // The DiffInfo is changed inside the worker delegate, so the completion
                    // delegate already sees the new label.
                    diffInfo.Right.symbolicName = GetIncomingSymbolicName(
                        diffInfo.Right.symbolicName);
                },
                delegate {
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    LaunchDifferences(
                        diffInfo,
                        xDiffLauncher,
                        imageDiffLauncher);
                });
        }

        /// <summary>
        /// Diffs a repository revision against the current workspace file of the item that srcDiff
        /// refers to. The workspace path serves as the right spec and as both default paths.
        /// </summary>
        public static void DiffRevisions(
            WorkspaceInfo wkInfo,
            MountPointWithPath mountPoint,
            RevisionInfo leftRev,
            Difference srcDiff,
            bool isIncomingChanges,
            IToolLauncher xDiffLauncher,
            IImageDiffLauncher imageDiffLauncher)
        {
            DiffInfo diffInfo = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);

            waiter.Execute(
                delegate {
                    string leftSpec = RevisionSpecResolver.GetRevSpecBasedOnId(
                        mountPoint.RepSpec, leftRev.Id);

                    string path = CalculateItemWorkspacePath.FromDifference(
                        wkInfo, mountPoint, srcDiff);

                    // Changeset 12 gives "cs:12"; the workspace side gets the localized workspace
                    // label instead.
                    string leftSymbolicName = GetChangesetSymbolicName(leftRev.Changeset);

                    string rightSymbolicName =
                        PlasticLocalization.GetString(
                            PlasticLocalization.Name.WorkspaceRevisionKey);

                    string ext = Path.GetExtension(path);

                    diffInfo = Plastic.API.GetDiffInfo(
                        leftSpec, path, leftSymbolicName, rightSymbolicName,
                        path, path, ext, wkInfo);

                    if (!isIncomingChanges)
                        return;

                    // In this overload the incoming suffix goes on the left side, the repository
                    // revision.
                    diffInfo.Left.symbolicName = GetIncomingSymbolicName(
                        diffInfo.Left.symbolicName);
                },
                delegate {
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    LaunchDifferences(
                        diffInfo,
                        xDiffLauncher,
                        imageDiffLauncher);
                });
        }

        /// <summary>
        /// Works like the DiffRevisions overload that takes srcDiff, but the workspace path comes
        /// from converting rightItemCmPath against the workspace root, and the left label always
        /// gets the incoming suffix.
        /// </summary>
        public static void DiffYoursWithIncoming(
            WorkspaceInfo wkInfo,
            MountPointWithPath mountPoint,
            RevisionInfo leftRev,
            string rightItemCmPath,
            IToolLauncher xDiffLauncher,
            IImageDiffLauncher imageDiffLauncher)
        {
            DiffInfo diffInfo = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);

            waiter.Execute(
                delegate {
                    string leftSpec = RevisionSpecResolver.GetRevSpecBasedOnId(
                        mountPoint.RepSpec, leftRev.Id);

                    // Joins the workspace root with the repository path, using the local directory
                    // separator.
                    string path = WorkspacePath.GetWorkspacePathFromCmPath(
                        wkInfo.ClientPath, rightItemCmPath, Path.DirectorySeparatorChar);

                    string leftSymbolicName = GetChangesetSymbolicName(leftRev.Changeset);

                    string rightSymbolicName =
                        PlasticLocalization.GetString(
                            PlasticLocalization.Name.WorkspaceRevisionKey);

                    string ext = Path.GetExtension(path);

                    diffInfo = Plastic.API.GetDiffInfo(
                        leftSpec, path, leftSymbolicName, rightSymbolicName,
                        path, path, ext, wkInfo);

                    diffInfo.Left.symbolicName = GetIncomingSymbolicName(
                        diffInfo.Left.symbolicName);
                },
                delegate {
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    LaunchDifferences(
                        diffInfo,
                        xDiffLauncher,
                        imageDiffLauncher);
                });
        }

        /// <summary>
        /// Diffs two history revisions of one item. progressControls is used without a null check
        /// in this overload, so callers must pass one.
        /// </summary>
        public static void DiffRevisions(
            WorkspaceInfo wkInfo,
            RepositorySpec repSpec,
            string defaultPath,
            string pathForEdition,
            long itemId,
            HistoryRevision leftRev,
            HistoryRevision rightRev,
            IProgressControls progressControls,
            IToolLauncher xDiffLauncher,
            IImageDiffLauncher imageDiffLauncher)
        {
            // Progress is shown before the waiter is created, and hiding it is the first step of
            // the completion delegate.
            progressControls.ShowProgress(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.DownloadingRevisions));

            DiffInfo diffInfo = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);

            waiter.Execute(
                delegate {
                    long changesetItemId = Plastic.API.GetLoadedRevisionId(wkInfo, repSpec, itemId);

                    string leftSpec = RevisionSpecResolver.GetRevSpecBasedOnId(
                        repSpec, leftRev.Id);

                    // Same rule as in DiffWithPrevious: the editable workspace file replaces the
                    // right revision only when that revision is the one loaded in the workspace.
                    string rightSpec = changesetItemId == rightRev.Id && !string.IsNullOrEmpty(pathForEdition) ?
                        pathForEdition : RevisionSpecResolver.GetRevSpecBasedOnId(repSpec, rightRev.Id);

                    // Both labels use defaultPath and differ only in changeset, e.g.
                    // "rev:/src/a.cs#cs:10" and "rev:/src/a.cs#cs:12".
                    string leftSymbolicName = GetPathSymbolicName(defaultPath, leftRev.ChangeSet);

                    string rightSymbolicName = GetPathSymbolicName(defaultPath, rightRev.ChangeSet);

                    string ext = Path.GetExtension(defaultPath);

                    diffInfo = Plastic.API.GetDiffInfo(
                        leftSpec, rightSpec, leftSymbolicName, rightSymbolicName,
                        defaultPath, defaultPath, ext, wkInfo);
                },
                delegate {
                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    LaunchDifferences(
                        diffInfo,
                        xDiffLauncher,
                        imageDiffLauncher);
                });
        }

        /// <summary>
        /// True only for changes that carry diff information, are not added, copied, moved or
        /// ignored, and have at least one change type accepted by IsValidTypeForDiff.
        /// </summary>
        public static bool IsApplicableDiffWorkspaceContent(ChangeInfo changeInfo)
        {
            return
                ChangeInfoType.HasDiffInfo(changeInfo) &&
                (!ChangeInfoType.IsAdded(changeInfo)) &&
                (!ChangeInfoType.IsCopied(changeInfo)) &&
                (!ChangeInfoType.IsMoved(changeInfo)) &&
                (!ChangeInfoType.IsIgnored(changeInfo)) &&
                IsValidTypeForDiff(changeInfo);
        }

        /// <summary>
        /// Only file differences qualify; directory differences are excluded.
        /// </summary>
        public static bool IsApplicableDiffClientDiff(Difference diff)
        {
            return !diff.IsDirectory;
        }

        /// <summary>
        /// Routes the DiffInfo. Image revisions go to the image launcher only when the configured
        /// tool counts as built-in and an image launcher was supplied. Every other case, including
        /// a null imageDiffLauncher, goes to Plastic.API.LaunchDifferences with the external tool
        /// launcher.
        /// </summary>
        static void LaunchDifferences(
            DiffInfo diffInfo,
            IToolLauncher xDiffLauncher,
            IImageDiffLauncher imageDiffLauncher)
        {
            if (diffInfo.Type == EnumRevisionType.Image
                && IsPlasticTool(diffInfo.Tool)
                && imageDiffLauncher != null)
            {
                // Both file names must have an image extension. Otherwise an error says no diff
                // tool is defined, and nothing is launched.
                if (imageDiffLauncher.IsImageExtension(diffInfo.Left.file) &&
                    imageDiffLauncher.IsImageExtension(diffInfo.Right.file))
                {
                    imageDiffLauncher.LaunchDifferences(diffInfo);
                    return;
                }

                GuiMessage.ShowError(PlasticLocalization.GetString(
                    PlasticLocalization.Name.NoDiffToolDefined));

                return;
            }

            Plastic.API.LaunchDifferences(diffInfo, xDiffLauncher);
        }

        /// <summary>
        /// Treats the tool as built-in either when it equals the internal tool marker or when
        /// CheckBinaryMerge recognizes its parsed program and arguments.
        /// </summary>
        static bool IsPlasticTool(string tool)
        {
            // The marker string is accepted without parsing.
            if (tool == "$internal_builtin_tool")
                return true;

            ToolCommand toolCommand = ToolCommandParser.GetToolCommand(tool);

            return Codice.Client.BaseCommands.IsPlasticTool.CheckBinaryMerge(
                toolCommand.Program, toolCommand.Arguments);
        }

        static string GetPathSymbolicName(string path, long changeset)
        {
            return "rev:" + path + "#" + GetChangesetSymbolicName(changeset);
        }

        static string GetChangesetSymbolicName(long changeset)
        {
            return "cs:" + changeset.ToString();
        }
        /// <summary>
        /// An input of "cs:12" gives "cs:12", then a space, then the localized incoming label.
        /// </summary>
        static string GetIncomingSymbolicName(string symbolicName)
        {
            return string.Format("{0} {1}",
                symbolicName,
                PlasticLocalization.GetString(PlasticLocalization.Name.IncomingSymbolicName));
        }

        /// <summary>
        /// ContainsAny accepts a change that has any one of the four flags set; for example, a
        /// change marked only Deleted qualifies.
        /// </summary>
        static bool IsValidTypeForDiff(ChangeInfo changeInfo)
        {
            return ChangeTypesOperator.ContainsAny(
                changeInfo.ChangeTypes,
                Codice.CM.Common.ChangeTypes.Controlled |
                Codice.CM.Common.ChangeTypes.Changed |
                Codice.CM.Common.ChangeTypes.Merged |
                Codice.CM.Common.ChangeTypes.Deleted);
        }
    }
}
