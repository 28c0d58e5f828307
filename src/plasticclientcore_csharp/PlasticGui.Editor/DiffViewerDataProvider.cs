/*
 * Builds DiffViewerData for the diff viewer from four kinds of input: history revision pairs,
 * merge differences with a mount, ready-made DiffInfo values and ChangeInfo pairs. Three of these
 * go through their own cache to get a DiffViewEntry. The central GetDiffViewerInfo(DiffViewEntry,
 * bool) then chooses between purged content, single-side content, xlink info, directory listings
 * and file diffs. File data, big-file handling, symbolic names and editability all come from the
 * DiffViewManager. The constructor builds a FileTypeChecker through a thread waiter and passes it
 * to the client diff cache only if creating it did not throw.
 */
using System.Collections.Generic;

using Codice.Client.BaseCommands;
using Codice.Client.BaseCommands.Differences;
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.CM.Client.Differences;
using Codice.Client.Commands;
using Codice.CM.Client.Differences.Graphic;
using Codice.CM.Common;
using Codice.CM.Common.Mount;
using PlasticGui.Diff;
using PlasticGui;
using Codice.Client.Common.EventTracking;

namespace PlasticGui.Diff
{
    public class DiffViewerDataProvider : IDiffViewerDataProvider
    {
        public IBigFileDownloader BigFileDownloader {
            get { return mDiffViewManager.BigFileDownloader;}
        }

        public DiffViewerDataProvider(
            WorkspaceInfo wkInfo,
            DiffViewManager diffViewManager,
            BranchResolver brResolver,
            IPreviewGeneratorFactory previewGeneratorFactory)
        {
            mDiffViewEntryChangeInfoCache = new DiffViewEntryChangeInfoCache(brResolver);
            // The client diff cache gets the workspace client path, or null when there is no
            // workspace.
            mDiffViewEntryClientDiffCache = new DiffViewEntryClientDiffCache(
                brResolver, (wkInfo != null) ? wkInfo.ClientPath : null);
            mDiffViewEntryHistoryRevisionCache = new DiffViewEntryHistoryRevisionCache(brResolver);
            mDiffViewManager = diffViewManager;
            mPreviewGeneratorFactory = previewGeneratorFactory;

            CreateFileTypeChecker(wkInfo);
        }

        public DiffViewerData GetDiffViewerInfo(
            HistoryRevision leftRevision,
            HistoryRevision rightRevision,
            RepositorySpec repSpec,
            string cmPath,
            long itemId)
        {
            DiffViewEntry entry =
                mDiffViewEntryHistoryRevisionCache.GetDiffViewEntry(
                    leftRevision, rightRevision, repSpec, cmPath, itemId);

            return GetDiffViewerInfo(entry, false);
        }

        public DiffViewerData GetDiffViewerInfo(MountPoint mount, Codice.CM.Common.Merge.Difference diff)
        {
            // Whether the difference is moved-and-changed is passed along so the file diff can add
            // its file-system protection message.
            return GetDiffViewerInfo(
                GetCachedDiffViewEntry(mount, diff),
                Plastic.API.IsMovedChangedDifference(diff)
            );
        }

        public DiffViewerData GetDiffViewerInfo(DiffInfo diffInfo)
        {
            // A DiffInfo skips the caches and the entry logic and is copied field by field.
            return BuildDiffViewerData(diffInfo);
        }

        public DiffViewerData GetDiffViewerInfo(ChangeInfo changeInfo, ChangeInfo changedForMoved)
        {
            // A non-null changedForMoved is what marks the change as moved-and-changed.
            return GetDiffViewerInfo(
                mDiffViewEntryChangeInfoCache.GetDiffViewEntry(changeInfo, changedForMoved),
                changedForMoved != null
            );
        }

        public DiffViewEntry GetCachedDiffViewEntry(
            Codice.CM.Common.Mount.MountPoint mount,
            Codice.CM.Common.Merge.Difference diff)
        {
            return mDiffViewEntryClientDiffCache.GetDiffViewEntry(mount, diff);
        }

        /// <summary>
        /// Empties all three caches and the manager. The client diff list set through
        /// SetClientDiffs is kept.
        /// </summary>
        public void Clear()
        {
            mDiffViewEntryChangeInfoCache.Clear();
            mDiffViewEntryClientDiffCache.Clear();
            mDiffViewEntryHistoryRevisionCache.Clear();
            mDiffViewManager.Clear();
        }

        public void SetClientDiffs(System.Collections.Generic.List<Codice.Client.Commands.ClientDiff> diffs)
        {
            mDiffViewEntryClientDiffCache.SetClientDiffs(diffs);
        }

        /// <summary>
        /// Both Left and Right are dereferenced without checks, so an entry must have both sides.
        /// The order matters: purged sides first, then one-sided entries (left without a revision
        /// or right without a rev spec), then directories, then file diffs. The kind is taken from
        /// the left side.
        /// </summary>
        public DiffViewerData GetDiffViewerInfo(DiffViewEntry entry, bool bIsMovedChanged)
        {
            if (entry == null)
                return null;

            if (entry.Left.bIsPurged || entry.Right.bIsPurged)
                return GetPurgedContent(entry);

            if (entry.Left.Revision == null || entry.Right.RevSpec == null) {

                if (entry.IsXlinkChangedEntry()) {
                    return DiffViewReviewDiffInfoFactory.GetXlinkDiffInfo(entry, mDiffViewManager);
                }

                return GetContent(entry);
            }

            if (entry.Left.DataType == Codice.CM.Common.EnumRevisionType.Directory)
                return GetDirectoryDiff(entry);

            DiffViewerData diffData = GetFileDiff(entry, bIsMovedChanged);

            // Image and XML diffs are returned as built. A binary diff whose extension the preview
            // factory cannot render is flagged as binary and given a message. For example, a
            // Binary left side with an unsupported extension ends with IsBinaryDiff set to true.
            if (entry.Left.DataType == Codice.CM.Common.EnumRevisionType.Image ||
                entry.Left.DataType == Codice.CM.Common.EnumRevisionType.Xml)
            {
                return diffData;
            }

            if (entry.Left.DataType == Codice.CM.Common.EnumRevisionType.Binary &&
                !SupportedImageDiffFormats.IsSupportedExtension(diffData.Extension, mPreviewGeneratorFactory))
            {
                diffData.IsBinaryDiff = true;
                diffData.Message = PlasticLocalization.GetString(
                    PlasticLocalization.Name.CantShowBinaryDiff);

                return diffData;
            }

            return diffData;
        }

        DiffViewerData GetContent(DiffViewEntry entry)
        {
            // Xlink sides are handled before the revision type is read, since an xlink side is not
            // treated as a file or directory here.
            if (entry.Right is CodeReviewXlinkData
                || entry.Left is CodeReviewXlinkData) {
                return GetXlinkContent(entry);
            }

            // The left type is used when the left side has a revision, otherwise the right type.
            EnumRevisionType entryType = entry.Left.Revision != null
                ? entry.Left.DataType : entry.Right.DataType;

            if (entryType == Codice.CM.Common.EnumRevisionType.Directory)
                return GetDirectoryContent(entry);

            DiffViewerData content = GetFileContent(entry);

            // Binary content is still loaded; only a message is attached, and IsBinaryDiff stays
            // false, unlike the diff path.
            if (entryType == Codice.CM.Common.EnumRevisionType.Binary &&
                !SupportedImageDiffFormats.IsSupportedExtension(content.Extension, mPreviewGeneratorFactory))
            {
                content.Message = PlasticLocalization.GetString(
                    PlasticLocalization.Name.CantShowBinaryContent);
            }

            return content;
        }

        /// <summary>
        /// Editability is computed first because it sets entry.Right.bEditable, which is read at
        /// the end, so the entry itself is changed by this call. Whichever side has the data, it is
        /// always placed in the left slot and the right slot is null.
        /// </summary>
        DiffViewerData GetFileContent(DiffViewEntry entry)
        {
            EntryData leftData = new EntryData();

            string workspacePathForEdition;
            entry.Right.bEditable = mDiffViewManager.IsEditableEntry(
                entry, out workspacePathForEdition);

            string extension = System.IO.Path.GetExtension(entry.Path);

            if (entry.Left.Revision != null)
            {
                leftData.SymbolicName = mDiffViewManager.GetSymbolicRevInfo(
                    entry.Left, entry.Path);

                FillFileContent(entry.Left, entry.Path, extension, leftData);
            }
            else
            {
                leftData.SymbolicName = mDiffViewManager.GetSymbolicRevInfo(
                    entry.Right, entry.Path);

                FillFileContent(entry.Right, entry.Path, extension, leftData);
            }

            DiffViewerData result = new DiffViewerData(leftData, null);
            result.Extension = extension;

            if (entry.Right.bEditable)
            {
                // Falls back to the left file path when the manager gives no workspace path.
                result.PathForEdition = workspacePathForEdition ?? result.Left.File;
            }

            return result;
        }

        /// <summary>
        /// Big files are registered with the manager for download instead of being read, so File,
        /// IsPurged and Encoding stay unset on that path. Otherwise the file comes from the manager
        /// and its encoding is detected using the configured default.
        /// </summary>
        void FillFileContent(CodeReviewData reviewData, string path, string extension, EntryData entryInfo)
        {
            if (mDiffViewManager.IsBigFileEntry(reviewData, extension))
            {
                mDiffViewManager.AddBigFileEntry(entryInfo,
                    reviewData.RepositorySpec, reviewData.Revision, path);

                return;
            }

            entryInfo.File = mDiffViewManager.GetRevisionData(reviewData, path);

            entryInfo.IsPurged = reviewData.bIsPurged;

            entryInfo.Encoding = BaseServices.CalcFileEncoding(entryInfo.File,
                GetDefaultEncoding());
        }

        /// <summary>
        /// A purged side gets only its symbolic name and purge flag, with no file. Reading
        /// Right.Revision.ParentId requires the right side to have a revision, and a parent id of
        /// -1 marks the first revision.
        /// </summary>
        DiffViewerData GetPurgedContent(DiffViewEntry entry)
        {
            EntryData leftData = new EntryData();
            EntryData rightData = new EntryData();

            string workspacePathForEdition;
            entry.Right.bEditable = mDiffViewManager.IsEditableEntry(
                entry, out workspacePathForEdition);

            string extension = System.IO.Path.GetExtension(entry.Path);

            leftData.SymbolicName = mDiffViewManager.GetSymbolicRevInfo(
                entry.Left, entry.Path);

            leftData.IsPurged = entry.Left.bIsPurged;
            if (!entry.Left.bIsPurged)
                FillFileContent(entry.Left, entry.Path, extension, leftData);

            rightData.SymbolicName = mDiffViewManager.GetSymbolicRevInfo(
                entry.Right, entry.Path);

            rightData.IsPurged = entry.Right.bIsPurged;
            rightData.IsFirstRevision = entry.Right.Revision.ParentId == -1;
            if (!entry.Right.bIsPurged)
                FillFileContent(entry.Right, entry.Path, extension, rightData);

            DiffViewerData result = new DiffViewerData(leftData, rightData);
            result.Extension = extension;

            if (entry.Right.bEditable)
                result.PathForEdition = workspacePathForEdition ?? result.Left.File;

            return result;
        }

        DiffViewerData GetDirectoryContent(DiffViewEntry entry)
        {
            EntryData leftData = new EntryData();

            // With both revisions present, each side gets its own listing from the repository.
            if (entry.Left.Revision != null && entry.Right.Revision != null)
            {
                leftData.Content = GenerateDirectoryContent(
                    mDiffViewManager.GetChildren(
                        entry.Left.RepositorySpec, entry.Left.Revision));

                leftData.SymbolicName = mDiffViewManager.GetSymbolicRevInfo(
                    entry.Left, entry.Path);

                EntryData rightData = new EntryData();

                rightData.Content = GenerateDirectoryContent(
                    mDiffViewManager.GetChildren(
                        entry.Right.RepositorySpec, entry.Right.Revision));

                rightData.SymbolicName = mDiffViewManager.GetSymbolicRevInfo(
                    entry.Right, entry.Path);

                return new DiffViewerData(leftData, rightData);
            }

            if (entry.Left.Revision != null)
            {
                leftData.Content = GenerateDirectoryContent(
                    mDiffViewManager.GetChildren(
                        entry.Left.RepositorySpec, entry.Left.Revision));

                leftData.SymbolicName = mDiffViewManager.GetSymbolicRevInfo(
                    entry.Left, entry.Path);

                return new DiffViewerData(leftData, null);
            }

            // With no left revision, the right listing comes from the repository when it has a
            // real item id. Otherwise it is read locally from entry.Path.
            ChildItem[] children =
                entry.Right.Revision != null && entry.Right.Revision.ItemId != -1
                    ? mDiffViewManager.GetChildren(
                        entry.Right.RepositorySpec, entry.Right.Revision)
                    : mDiffViewManager.GetLocalChildren(entry.Path);

            leftData.Content = GenerateDirectoryContent(children);

            leftData.SymbolicName = mDiffViewManager.GetSymbolicRevInfo(
                entry.Right, entry.Path);

            return new DiffViewerData(leftData, null);
        }

        /// <summary>
        /// The left xlink is preferred. Otherwise the right side is taken as an xlink, which holds
        /// because GetContent calls this only when one side is one.
        /// </summary>
        DiffViewerData GetXlinkContent(DiffViewEntry entry) {
            EntryData leftData = new EntryData();

            CodeReviewXlinkData xlinkLeftData = entry.Left as CodeReviewXlinkData;

            if (xlinkLeftData != null) {

                leftData.Content = xlinkLeftData.XlinkData;
                leftData.SymbolicName = mDiffViewManager.GetSymbolicRevInfo(
                    entry.Left, entry.Path);
                return new DiffViewerData(leftData, null);
            }

            CodeReviewXlinkData xlinkRightData = entry.Right as CodeReviewXlinkData;
            leftData.Content = xlinkRightData.XlinkData;
            leftData.SymbolicName = mDiffViewManager.GetSymbolicRevInfo(
                entry.Right, entry.Path);
            return new DiffViewerData(leftData, null);
        }

        DiffViewerData GetFileDiff(DiffViewEntry entry, bool bIsMovedChanged)
        {
            DiffViewerData diffData = DiffViewReviewDiffInfoFactory.GetFileDiffInfo(
                entry, mDiffViewManager, GetDefaultEncoding());

            // The protection message is appended to whatever message the factory already set.
            diffData.Message = PlasticDiffMessageBuilder.AppendFsProtectionMessage(diffData, entry, bIsMovedChanged);
            // The cloud organization is resolved from the entry's repository spec only when the
            // delegate is invoked.
            diffData.GetCloudOrganization = () => GetCloudOrganization.FromRepSpec(entry.RepSpec);

            return diffData;
        }

        DiffViewerData GetDirectoryDiff(DiffViewEntry entry)
        {
            // Reuses the content listing and adds a permissions message only when the two
            // protections differ.
            DiffViewerData diffData = GetDirectoryContent(entry);

            if (entry.Left.FsProtection == entry.Right.FsProtection)
                return diffData;

            diffData.Message = string.Format(
                PlasticLocalization.GetString(PlasticLocalization.Name.FsProtectionDifferences),
                    FSProtectionConverter.GetUnixPermissionsString(entry.Left.FsProtection),
                        FSProtectionConverter.GetUnixPermissionsString(entry.Right.FsProtection));

            return diffData;
        }

        static DiffViewerData BuildDiffViewerData(DiffInfo diffInfo)
        {
            DiffViewerData result = new DiffViewerData();

            result.Left.File = diffInfo.Left.file;
            result.Left.SymbolicName = diffInfo.Left.symbolicName;
            result.Left.FsProtection = diffInfo.Left.FsProtection;
            result.Left.IsFirstRevision = diffInfo.Left.IsEmptyRevision;

            result.Right.File = diffInfo.Right.file;
            result.Right.SymbolicName = diffInfo.Right.symbolicName;
            result.Right.FsProtection = diffInfo.Right.FsProtection;
            result.Right.IsFirstRevision = diffInfo.Right.IsEmptyRevision;

            result.Extension = diffInfo.Left.fileExt ?? diffInfo.Right.fileExt;
            result.IsBinaryDiff = diffInfo.Type == Codice.CM.Common.EnumRevisionType.Binary;
            result.PathForEdition = diffInfo.IsEditable() ? diffInfo.Right.file : null;
            // Sides that are not local are flagged for deletion, leaving removal to the consumer
            // of the data.
            result.DeleteLeftFile = !diffInfo.Left.bLocal;
            result.DeleteRightFile = !diffInfo.Right.bLocal;
            return result;
        }

        System.Text.Encoding GetDefaultEncoding()
        {
            // Reads the configured encoding on every call, so changes to the configuration take
            // effect on the next diff.
            return Codice.Client.Common.EncodingManager.GetEncodingFromType(
                PlasticGui.PlasticGuiConfig.Get().Configuration.Encoding);
        }

        /// <summary>
        /// Produces a fixed-width text table: a header line, then one line per child with
        /// permissions, type and name. The input array is copied before sorting, so the caller's
        /// array is left in its original order. Example: a 11-character permissions header gives a
        /// width of max(14, 11) = 14, so the pattern "{0,-14}" left-aligns each value in 14
        /// columns. An empty array yields only the header line.
        /// </summary>
        string GenerateDirectoryContent(ChildItem[] children)
        {
            List<ChildItem> sortedChildren = new List<ChildItem>(children);
            sortedChildren.Sort(new ChildItemByDirAndByNameComparer());

            string permissionsText = PlasticLocalization.GetString(PlasticLocalization.Name.PermissionsColumn);
            string typeText = PlasticLocalization.GetString(PlasticLocalization.Name.TypeColumn);
            string nameText = PlasticLocalization.GetString(PlasticLocalization.Name.NameColumn);

            int permissionsColumnLength = System.Math.Max(14, permissionsText.Length);
            int typeColumnLength = System.Math.Max(10, typeText.Length);

            string permissionsPattern = "{0,-" + permissionsColumnLength.ToString() + "}";
            string typePattern = "{0,-" + typeColumnLength.ToString() + "}";

            System.Text.StringBuilder dataBuilder = new System.Text.StringBuilder();

            dataBuilder.Append(string.Format(permissionsPattern, permissionsText));
            dataBuilder.Append(string.Format(typePattern, typeText));
            dataBuilder.AppendLine(nameText);

            foreach (ChildItem item in sortedChildren)
            {
                dataBuilder.Append(string.Format(permissionsPattern,
                    FSProtectionConverter.GetUnixPermissionsString(item.ItemFSProtection)));

                dataBuilder.Append(string.Format(typePattern,
                    item.IsDirectory ? "<DIR>" : "<FILE>"));

                dataBuilder.AppendLine(item.Name);
            }

            return dataBuilder.ToString();
        }

        void CreateFileTypeChecker(WorkspaceInfo wkInfo)
        {
            FileTypeChecker fileTypeChecker = null;

            IThreadWaiter waiter = ThreadWaiter.GetModalWaiter(10);
            waiter.Execute(delegate
            {
                fileTypeChecker = new FileTypeChecker(Codice.Client.BaseCommands.Config.GlobalConfig.Instance, wkInfo, true);
            },
            delegate
            {
                // On failure the exception is shown and the client diff cache keeps no file type
                // checker.
                if (waiter.Exception != null)
                {
                    ExceptionsHandler.DisplayException(waiter.Exception);
                    return;
                }

                mDiffViewEntryClientDiffCache.SetFileTypeChecker(fileTypeChecker);
            });
        }

        Codice.Client.BaseCommands.Differences.DiffViewManager mDiffViewManager;

        DiffViewEntryChangeInfoCache mDiffViewEntryChangeInfoCache;
        DiffViewEntryClientDiffCache mDiffViewEntryClientDiffCache;
        DiffViewEntryHistoryRevisionCache mDiffViewEntryHistoryRevisionCache;
        readonly Codice.Client.BaseCommands.Differences.IPreviewGeneratorFactory mPreviewGeneratorFactory;
    }
}
