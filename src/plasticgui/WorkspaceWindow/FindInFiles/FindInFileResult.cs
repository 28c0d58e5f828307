/*
 * Plain result types for find in files. Each FindInFileResult describes one match in one side of a
 * diff entry: the SearchMatch, the matched line's text, the search settings used, and whether it
 * came from the source or destination revision. CodeReviewFindResults gathers these results into
 * two separate lists, one for source matches and one for destination matches.
 */
using System.Collections.Generic;

using Codice.CM.Client.Differences;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.FindInFiles
{
    public class FindInFileResult
    {
        /// <summary>
        /// Reads through Entry, so Entry must be set before Path is read or this throws.
        /// </summary>
        public string Path
        {
            get { return Entry.Path; }
        }

        /// <summary>
        /// Adds one to Match.Line for display, so a Line of 0 is shown as "1".
        /// </summary>
        public string DisplayLineNumber
        {
            get { return (Match.Line + 1).ToString(); }
        }

        /// <summary>
        /// Adds one to Match.StartColumn in the same way, so a StartColumn of 4 is shown as "5".
        /// </summary>
        public string DisplayColumnNumber
        {
            get { return (Match.StartColumn + 1).ToString(); }
        }

        public SearchMatch Match;
        public string Line;
        public DiffViewEntry Entry;
        public string SearchTerm;
        public bool IsMatchCase;
        public FindResultType Type;
    }

    /// <summary>
    /// Holds matches split by side: Finder adds left-revision matches to the source list and
    /// right-revision matches to the destination list.
    /// </summary>
    public class CodeReviewFindResults
    {
        /// <summary>
        /// Returns the live list, not a copy, so callers see later additions.
        /// </summary>
        public List<FindInFileResult> SourceFindResults
        {
            get { return mSrcFilesMatches; }
        }

        public List<FindInFileResult> DestinationFindResults
        {
            get { return mDstFilesMatches; }
        }

        /// <summary>
        /// Appends without removing duplicates, so adding the same list twice doubles its entries.
        /// </summary>
        public void AddSourceFileMatches(List<FindInFileResult> findResults)
        {
            mSrcFilesMatches.AddRange(findResults);
        }

        public void AddDestinationFileMatches(List<FindInFileResult> findResults)
        {
            mDstFilesMatches.AddRange(findResults);
        }

        List<FindInFileResult> mSrcFilesMatches = new List<FindInFileResult>();
        List<FindInFileResult> mDstFilesMatches = new List<FindInFileResult>();
    }
}
