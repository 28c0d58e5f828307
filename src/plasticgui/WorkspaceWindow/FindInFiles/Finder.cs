/*
 * Searches the text of a list of diff entries and collects the matches into CodeReviewFindResults
 * while updating a FindStatus. Find creates a new result set and completion source, runs DoFind,
 * and always completes the source so a waiting StopOperation can resume. For each entry, DoFind
 * skips entries that are null, xlinked, binary or directories. It then searches the left revision,
 * the right revision, or both, depending on TargetRevision and on which sides exist. One
 * VirtualSpace is shared for all the searching: its TabSpaces is set before each search, and the
 * matched line text is read from its Content.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Codice.CM.Client.Differences;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.FindInFiles
{
    public class Finder
    {
        /// <summary>
        /// Is null until Find is first called.
        /// </summary>
        public TaskCompletionSource<bool> IsFinishedTaskCompletionSource
        {
            get { return mTaskCompletionSource; }
        }

        public CodeReviewFindResults Results
        {
            get { return mResults; }
        }

        public FindInFilesOperation.FindStatus Status
        {
            get { return mStatus; }
        }

        public void Find(
            FindInFilesOptions findOptions,
            List<DiffViewEntry> entries,
            IGetTextFile getTextFile,
            CancellationToken cancelToken)
        {
            try
            {
                // A new completion source and result set are made on each call, so earlier results
                // are not carried over. mStatus is not reset here, though.
                mTaskCompletionSource = new TaskCompletionSource<bool>();
                mResults = new CodeReviewFindResults();
                DoFind(mResults, findOptions, entries, getTextFile, cancelToken, ref mStatus,
                    mVirtualSpace, mTextBoxesConfiguration);
            }
            finally
            {
                // Runs in finally, so StopOperation's await also ends when DoFind throws on
                // cancellation.
                mTaskCompletionSource.SetResult(true);
            }
        }

        static CodeReviewFindResults DoFind(
            CodeReviewFindResults results,
            FindInFilesOptions findOptions,
            List<DiffViewEntry> entries,
            IGetTextFile getTextFile,
            CancellationToken cancelToken,
            ref FindInFilesOperation.FindStatus status,
            VirtualSpace virtualSpace,
            TextBoxesConfiguration textBoxesConfiguration)
        {
            // TotalFiles counts null entries too, but CurrentFileIndex does not, so with a null
            // entry the index never reaches the total.
            status.TotalFiles = entries.Count;

            foreach (DiffViewEntry viewEntry in entries)
            {
                // Cancellation is checked before each entry and again between the two sides, so a
                // stop request takes effect after at most one side's search.
                cancelToken.ThrowIfCancellationRequested();

                if (viewEntry == null)
                    continue;

                // The index moves before the xlink and type checks, so skipped xlinked, binary and
                // directory entries still count as processed.
                status.CurrentFileIndex++;
                status.CurrentPath = viewEntry.Path;

                if (viewEntry.HasAnyXlinkEntry())
                    continue;

                // A deleted entry takes its type from Left; every other entry takes it from Right.
                EnumRevisionType dataType = viewEntry.Type == EnumCodeReviewEntryType.Deleted ?
                    viewEntry.Left.DataType :
                    viewEntry.Right.DataType;

                if (dataType == EnumRevisionType.Binary
                    || dataType == EnumRevisionType.Directory)
                    continue;

                bool found = false;

                // Both sides feed the same per-entry flag. For example, 3 source matches and 2
                // destination matches add 5 to MatchingLineCount but only 1 to MatchingFileCount.
                if (IsSourceSearch(findOptions, viewEntry))
                {
                    List<FindInFileResult> sourceFindResult = GetLeftFindResults(
                        findOptions.SearchTerm, viewEntry, getTextFile,
                        findOptions, virtualSpace, textBoxesConfiguration);

                    if (sourceFindResult.Count > 0)
                    {
                        results.AddSourceFileMatches(sourceFindResult);
                        status.MatchingLineCount += sourceFindResult.Count;
                        found = true;
                    }
                }

                cancelToken.ThrowIfCancellationRequested();

                if (IsDestinationSearch(findOptions, viewEntry))
                {
                    List<FindInFileResult> destinationFindResult = GetRightFindResults(
                        findOptions.SearchTerm, viewEntry, getTextFile,
                        findOptions, virtualSpace, textBoxesConfiguration);

                    if (destinationFindResult.Count > 0)
                    {
                        results.AddDestinationFileMatches(destinationFindResult);
                        status.MatchingLineCount += destinationFindResult.Count;
                        found = true;
                    }
                }

                if (found)
                    status.MatchingFileCount++;
            }

            return results;
        }

        static bool IsSourceSearch(
            FindInFilesOptions findOptions,
            DiffViewEntry entry)
        {
            // A side with no data or no revision is never searched, whatever TargetRevision says.
            if (IsNull(entry.Left))
                return false;

            return findOptions.TargetRevision == EnumTargetRevision.Both
                || findOptions.TargetRevision == EnumTargetRevision.Source;
        }

        static bool IsDestinationSearch(
            FindInFilesOptions findOptions,
            DiffViewEntry entry)
        {
            if (IsNull(entry.Right))
                return false;

            return findOptions.TargetRevision == EnumTargetRevision.Both
                || findOptions.TargetRevision == EnumTargetRevision.Destination;
        }

        static bool IsNull(CodeReviewData data)
        {
            return data == null || data.Revision == null;
        }

        static List<FindInFileResult> GetLeftFindResults(
            string searchTerm,
            DiffViewEntry entry,
            IGetTextFile getTextFile,
            FindInFilesOptions findOptions,
            VirtualSpace virtualSpace,
            TextBoxesConfiguration textBoxesConfiguration)
        {
            // The tab width must be set before GetSearchMatches runs on the shared VirtualSpace.
            SetTabSpaces(
                virtualSpace, textBoxesConfiguration, entry, true);

            List<SearchMatch> searchResults = virtualSpace.GetSearchMatches(
                searchTerm, findOptions.IsMatchCase, getTextFile.ForLeftRevision(entry));

            FindResultType resultType = FindResultType.FoundOnSource;

            // This is called straight after GetSearchMatches on the same VirtualSpace, and it
            // reads the matched lines from that VirtualSpace's Content.
            return GetFindInFilesResults(
                searchResults, findOptions, resultType, entry, virtualSpace);
        }

        static List<FindInFileResult> GetRightFindResults(
            string searchTerm,
            DiffViewEntry entry,
            IGetTextFile getTextFile,
            FindInFilesOptions findOptions,
            VirtualSpace virtualSpace,
            TextBoxesConfiguration textBoxesConfiguration)
        {
            SetTabSpaces(
                virtualSpace, textBoxesConfiguration, entry, false);

            List<SearchMatch> searchResults = virtualSpace.GetSearchMatches(
                searchTerm, findOptions.IsMatchCase, getTextFile.ForRightRevision(entry));

            FindResultType resultType = FindResultType.FoundOnDestination;

            return GetFindInFilesResults(
                searchResults, findOptions, resultType, entry, virtualSpace);
        }

        static void SetTabSpaces(
            VirtualSpace virtualSpace,
            TextBoxesConfiguration textBoxesConfiguration,
            DiffViewEntry entry,
            bool isSearchingLeft)
        {
            // When either side is missing, the content width (8 by default) is used for both the
            // left and right searches. Otherwise the left or right width is used (4 by default
            // each).
            if (IsNull(entry.Left) || IsNull(entry.Right))
            {
                virtualSpace.TabSpaces = textBoxesConfiguration.ContentTextBoxTabSpaces;
                return;
            }

            if (isSearchingLeft)
            {
                virtualSpace.TabSpaces = textBoxesConfiguration.LeftTextBoxTabSpaces;
                return;
            }

            virtualSpace.TabSpaces = textBoxesConfiguration.RightTextBoxTabSpaces;
        }

        static List<FindInFileResult> GetFindInFilesResults(
            List<SearchMatch> matches,
            FindInFilesOptions findOptions,
            FindResultType resultType,
            DiffViewEntry entry,
            VirtualSpace virtualSpace)
        {
            List<FindInFileResult> results = new List<FindInFileResult>();
            // Each SearchMatch becomes one result, even when several matches fall on the same
            // line.
            foreach (SearchMatch searchMatch in matches)
            {
                string matchedLineContent = GetMatchedLine(searchMatch, virtualSpace);

                FindInFileResult findData = new FindInFileResult();
                findData.Match = searchMatch;
                findData.Line = matchedLineContent;
                findData.SearchTerm = findOptions.SearchTerm;
                findData.IsMatchCase = findOptions.IsMatchCase;
                findData.Entry = entry;
                findData.Type = resultType;
                results.Add(findData);
            }

            return results;
        }

        static string GetMatchedLine(SearchMatch match, VirtualSpace virtualSpace)
        {
            // A line longer than MAX_LINE_LENGTH is cut to that length. For example, a
            // 450-character line keeps only its first 300 characters.
            string result = virtualSpace.Content.GetString(match.Line);
            if (result.Length <= MAX_LINE_LENGTH)
                return result;

            return result.Substring(0, MAX_LINE_LENGTH);
        }

        TextBoxesConfiguration mTextBoxesConfiguration = new TextBoxesConfiguration();

        /// <summary>
        /// Reused across every entry and side searched by this Finder, since each search first
        /// resets TabSpaces.
        /// </summary>
        VirtualSpace mVirtualSpace = new VirtualSpace();

        FindInFilesOperation.FindStatus mStatus;
        CodeReviewFindResults mResults;
        TaskCompletionSource<bool> mTaskCompletionSource;

        const int MAX_LINE_LENGTH = 300;

        public interface IGetTextFile
        {
            TextFile ForLeftRevision(DiffViewEntry entry);
            TextFile ForRightRevision(DiffViewEntry entry);
        }
    }
}
