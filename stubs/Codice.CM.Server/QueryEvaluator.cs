// Stand-in for the product's repository server (Codice.CM.Server): answers "find branch|changeset|label|removed
// |review [where ...] [on repository '...']" from the store, for the fields and operators the GUI's queries use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

using Codice.CM.Common;

namespace Codice.CM.Server
{
    public class QueryEvaluator
    {
        public static string GetRepositorySpec(string query)
        {
            Match match = mOnRepositoryRegex.Match(query);
            return match.Success ? match.Groups[1].Value : null;
        }

        public static QueryResult Run(RepositoryData repository, string query, string currentUser)
        {
            QueryEvaluator evaluator = new QueryEvaluator(repository, query, currentUser);

            QueryResult result = new QueryResult();
            result.Result = new IList[] { evaluator.Run() };
            result.RepInfos = new RepositoryInfo[] { repository.Info };
            result.ObjectType = evaluator.mObjectType;
            return result;
        }

        QueryEvaluator(RepositoryData repository, string query, string currentUser)
        {
            mRepository = repository;
            mCurrentUser = currentUser;
            mQuery = query;

            foreach (Match match in mTokenRegex.Matches(query))
                mTokens.Add(match.Value);
        }

        IList Run()
        {
            Expect("find");
            string objectType = NormalizeObjectType(Next());
            mObjectType = GetQueryObjectType(objectType);

            Func<RepObjectInfo, bool> condition = repObject => true;
            if (Accept("where"))
                condition = ParseOr();

            // Only one quoted name is skipped here. A query such as "on repositories 'a','b'"
            // therefore leaves tokens over and fails with a FormatException, and GetRepositorySpec
            // takes only the first name, while the product's find command searches each listed
            // repository.
            if (Accept("on"))
            {
                Next();
                Next();
            }

            // Every token from order onward is skipped, so results keep the store's order and no
            // limit is applied, while the product's find command sorts by the order by clause and
            // honours limit. A limit with no order before it is left over and raises a
            // FormatException.
            if (Accept("order"))
                mPosition = mTokens.Count;

            if (mPosition < mTokens.Count)
                throw BuildError();

            ArrayList result = new ArrayList();
            foreach (RepObjectInfo repObject in mRepository.GetObjects(objectType))
            {
                if (condition(repObject))
                    result.Add(WithBranch(repObject));
            }
            return result;
        }

        Func<RepObjectInfo, bool> ParseOr()
        {
            Func<RepObjectInfo, bool> left = ParseAnd();
            while (Accept("or"))
            {
                Func<RepObjectInfo, bool> first = left;
                Func<RepObjectInfo, bool> second = ParseAnd();
                left = repObject => first(repObject) || second(repObject);
            }
            return left;
        }

        Func<RepObjectInfo, bool> ParseAnd()
        {
            Func<RepObjectInfo, bool> left = ParseComparison();
            while (Accept("and"))
            {
                Func<RepObjectInfo, bool> first = left;
                Func<RepObjectInfo, bool> second = ParseComparison();
                left = repObject => first(repObject) && second(repObject);
            }
            return left;
        }

        Func<RepObjectInfo, bool> ParseComparison()
        {
            if (Accept("("))
            {
                Func<RepObjectInfo, bool> inner = ParseOr();
                Expect(")");
                return inner;
            }

            string field = Next().ToLowerInvariant();
            string op = Next().ToLowerInvariant();
            string value = Unquote(Next());

            switch (field)
            {
                case "name":
                    return repObject => CompareText(GetName(repObject, value.StartsWith("/")), op, value);
                case "owner":
                    string owner = value.ToLowerInvariant() == "me" ? mCurrentUser : value;
                    return repObject => CompareText(repObject.Owner.Data, op, owner);
                case "comment":
                    return repObject => CompareText(repObject.Comment, op, value);
                case "date":
                case "modifieddate":
                    DateTime date = ParseDate(value);
                    if (op == "between")
                    {
                        Expect("and");
                        DateTime to = ParseDate(Unquote(Next()));
                        return repObject => repObject.LocalTimeStamp >= date && repObject.LocalTimeStamp <= to;
                    }
                    return repObject => CompareNumber(repObject.LocalTimeStamp.Ticks, op, date.Ticks);
                case "id":
                    long id = long.Parse(value, CultureInfo.InvariantCulture);
                    return repObject => CompareNumber(repObject.Id, op, id);
                case "guid":
                    if (value.StartsWith("list "))
                    {
                        List<string> guids = new List<string>(value.Substring(5).Split(','));
                        return repObject => guids.Contains(repObject.GUID.ToString());
                    }
                    return repObject => CompareText(repObject.GUID.ToString(), op, value);
                case "changesetid":
                    long changesetId = long.Parse(value, CultureInfo.InvariantCulture);
                    return repObject => CompareNumber(GetChangesetNumber(repObject), op, changesetId);
                case "branch":
                    long branchId;
                    if (long.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out branchId))
                        return repObject => repObject is ChangesetInfo &&
                            CompareNumber(((ChangesetInfo)repObject).BranchId, op, branchId);
                    return repObject => CompareText(GetBranchName(repObject), op, value);
                case "parent":
                    long parentId;
                    if (long.TryParse(value, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out parentId))
                        return repObject => repObject is ChangesetInfo &&
                            CompareNumber(((ChangesetInfo)repObject).ParentId, op, parentId);
                    return repObject => CompareText(GetParentBranchName(repObject), op, value);
                case "changesets":
                    DateTime since = ParseDate(value);
                    return repObject => mRepository.GetObjects("changeset").Exists(changeset =>
                        ((ChangesetInfo)changeset).BranchId == repObject.Id &&
                        CompareNumber(changeset.LocalTimeStamp.Ticks, op, since.Ticks));
                case "attribute":
                case "attrvalue":
                    return repObject => mRepository.GetAttributeValues(new List<long> { repObject.Id }).Exists(
                        realization => CompareText(
                            field == "attribute" ? realization.AttributeName : realization.Value, op, value));
                case "hidden":
                    return repObject => CompareText(
                        repObject is BranchInfo && mRepository.IsBranchHidden(repObject.Id) ? "true" : "false",
                        op, value.ToLowerInvariant());
                case "ignorehidden":
                    return repObject => true;
                case "onlywithrevisions":
                    return repObject => CompareText(HasRevisions(repObject) ? "t" : "f", op, value.ToLowerInvariant());
                case "itemid":
                    long itemId = long.Parse(value, CultureInfo.InvariantCulture);
                    return repObject => CompareNumber(GetItemId(repObject), op, itemId);
                case "reviewer":
                    string reviewer = value.ToLowerInvariant() == "me" ? mCurrentUser : value;
                    return repObject => ((ReviewInfo)repObject).Reviewers.Exists(
                        candidate => CompareText(candidate.Reviewer.Data, op, reviewer));
                case "targetid":
                    long targetId = long.Parse(value, CultureInfo.InvariantCulture);
                    return repObject => CompareNumber(((ReviewInfo)repObject).TargetId, op, targetId);
                case "status":
                    long status = long.Parse(value, CultureInfo.InvariantCulture);
                    return repObject => CompareNumber(((ReviewInfo)repObject).StatusId, op, status);
                case "mergerequeststatus":
                    long mergeRequestStatus = long.Parse(value, CultureInfo.InvariantCulture);
                    return repObject => CompareNumber(
                        (long)((ReviewInfo)repObject).MergeRequestStatus, op, mergeRequestStatus);
            }

            throw new NotSupportedException(string.Format(
                "the query field '{0}' is not stood in ({1})", field, mQuery));
        }

        // A changeset has revisions when its tree holds a revision it wrote.
        bool HasRevisions(RepObjectInfo repObject)
        {
            ChangesetInfo changeset = repObject as ChangesetInfo;
            if (changeset == null)
                return false;

            foreach (RevisionInfo revision in mRepository.GetTree(changeset.ChangesetId).GetRevisionsByPath().Values)
            {
                if (revision.Changeset == changeset.ChangesetId)
                    return true;
            }

            return false;
        }

        static long GetItemId(RepObjectInfo repObject)
        {
            if (repObject is MoveRealizationInfo)
                return ((MoveRealizationInfo)repObject).ItemId;
            if (repObject is RemovedRealizationInfo)
                return ((RemovedRealizationInfo)repObject).ItemId;
            return -1;
        }

        // A branch is named by its short name, or by its full name when the query gives one.
        string GetName(RepObjectInfo repObject, bool bFullBranchName)
        {
            if (repObject is BranchInfo)
                return bFullBranchName ? ((BranchInfo)repObject).Name : ((BranchInfo)repObject).GetShortBranchName();

            if (repObject is MarkerInfo)
                return ((MarkerInfo)repObject).Name;

            if (repObject is AttributeInfo)
                return ((AttributeInfo)repObject).Name;

            return ((ChangesetInfo)repObject).ChangesetId.ToString(CultureInfo.InvariantCulture);
        }

        long GetChangesetNumber(RepObjectInfo repObject)
        {
            if (repObject is BranchInfo)
                return ((BranchInfo)repObject).Changeset;

            if (repObject is MarkerInfo)
                return ((MarkerInfo)repObject).Changeset;

            return ((ChangesetInfo)repObject).ChangesetId;
        }

        string GetBranchName(RepObjectInfo repObject)
        {
            if (repObject is BranchInfo)
                return ((BranchInfo)repObject).Name;

            long changesetId = GetChangesetNumber(repObject);
            return mRepository.GetBranch(mRepository.GetChangeset(changesetId).BranchId).Name;
        }

        string GetParentBranchName(RepObjectInfo repObject)
        {
            BranchInfo branch = repObject as BranchInfo;
            if (branch == null || branch.ParentBranchId == -1)
                return string.Empty;

            return mRepository.GetBranch(branch.ParentBranchId).Name;
        }

        static bool CompareText(string actual, string op, string expected)
        {
            if (actual == null)
                actual = string.Empty;

            switch (op)
            {
                case "=":
                    return string.Equals(actual, expected, StringComparison.OrdinalIgnoreCase);
                case "!=":
                case "<>":
                    return !string.Equals(actual, expected, StringComparison.OrdinalIgnoreCase);
                case "like":
                    return Regex.IsMatch(actual,
                        "^" + Regex.Escape(expected).Replace("%", ".*") + "$",
                        RegexOptions.IgnoreCase);
            }

            return CompareNumber(string.Compare(actual, expected, StringComparison.OrdinalIgnoreCase), op, 0);
        }

        static bool CompareNumber(long actual, string op, long expected)
        {
            switch (op)
            {
                case "=": return actual == expected;
                case "!=":
                case "<>": return actual != expected;
                case "<": return actual < expected;
                case "<=": return actual <= expected;
                case ">": return actual > expected;
                case ">=": return actual >= expected;
            }

            throw new NotSupportedException(string.Format("the query operator '{0}' is not stood in", op));
        }

        static DateTime ParseDate(string value)
        {
            Match match = mRelativeDateRegex.Match(value);
            if (!match.Success)
                return DateTime.Parse(value, CultureInfo.CurrentCulture);

            int amount = int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
            DateTime now = DateTime.Now;

            switch (match.Groups[2].Value.ToLowerInvariant())
            {
                case "day":
                    return now.AddDays(-amount);
                case "week":
                    return now.AddDays(-7 * amount);
                case "month":
                    return now.AddMonths(-amount);
                default:
                    return now.AddYears(-amount);
            }
        }

        static string NormalizeObjectType(string objectType)
        {
            string result = objectType.ToLowerInvariant();

            if (result == "branches")
                return "branch";

            if (result.EndsWith("s"))
                result = result.Substring(0, result.Length - 1);

            return result == "marker" ? "label" : result;
        }

        // Changesets and labels come back with the branch they are on, as the server answers queries.
        RepObjectInfo WithBranch(RepObjectInfo repObject)
        {
            if (repObject is MarkerInfo)
            {
                MarkerInfo label = (MarkerInfo)repObject;
                BranchInfo branch = mRepository.GetBranch(mRepository.GetChangeset(label.Changeset).BranchId);

                MarkerExtendedInfo result = new MarkerExtendedInfo();
                CopyRepObject(label, result);
                result.Name = label.Name;
                result.Changeset = label.Changeset;
                result.BranchId = branch.Id;
                result.BranchName = branch.Name;
                return result;
            }

            ChangesetInfo changeset = repObject as ChangesetInfo;
            if (changeset != null && changeset.ChangesetId >= 0)
            {
                ChangesetExtendedInfo result = new ChangesetExtendedInfo();
                CopyRepObject(changeset, result);
                result.ChangesetId = changeset.ChangesetId;
                result.BranchId = changeset.BranchId;
                result.ParentId = changeset.ParentId;
                result.BranchName = mRepository.GetBranch(changeset.BranchId).Name;
                return result;
            }

            return repObject;
        }

        static void CopyRepObject(RepObjectInfo source, RepObjectInfo destination)
        {
            destination.Id = source.Id;
            destination.GUID = source.GUID;
            destination.Owner = source.Owner;
            destination.LocalTimeStamp = source.LocalTimeStamp;
            destination.Comment = source.Comment;
            destination.RepId = source.RepId;
        }

        static EnumQueryObjectType GetQueryObjectType(string objectType)
        {
            switch (objectType)
            {
                case "branch":
                    return EnumQueryObjectType.Branch;
                case "changeset":
                    return EnumQueryObjectType.Changeset;
                case "label":
                    return EnumQueryObjectType.Label;
                case "shelve":
                    return EnumQueryObjectType.Shelf;
                case "attributetype":
                    return EnumQueryObjectType.AttributeType;
                case "review":
                    return EnumQueryObjectType.CodeReview;
                default:
                    return EnumQueryObjectType.Unknown;
            }
        }

        static string Unquote(string token)
        {
            if (token.Length >= 2 && token[0] == '\'' && token[token.Length - 1] == '\'')
                return token.Substring(1, token.Length - 2);

            return token;
        }

        bool Accept(string token)
        {
            if (mPosition < mTokens.Count &&
                string.Equals(mTokens[mPosition], token, StringComparison.OrdinalIgnoreCase))
            {
                mPosition++;
                return true;
            }
            return false;
        }

        void Expect(string token)
        {
            if (!Accept(token))
                throw BuildError();
        }

        string Next()
        {
            if (mPosition >= mTokens.Count)
                throw BuildError();

            return mTokens[mPosition++];
        }

        Exception BuildError()
        {
            return new FormatException(string.Format("Wrong query: {0}", mQuery));
        }

        int mPosition;
        EnumQueryObjectType mObjectType;

        readonly List<string> mTokens = new List<string>();
        readonly RepositoryData mRepository;
        readonly string mCurrentUser;
        readonly string mQuery;

        static readonly Regex mTokenRegex = new Regex(@"'[^']*'|<=|>=|!=|<>|[=<>()]|[^\s=<>!()']+");
        static readonly Regex mOnRepositoryRegex = new Regex(
            @"\bon\s+repositor(?:y|ies)\s+'([^']*)'", RegexOptions.IgnoreCase);
        static readonly Regex mRelativeDateRegex = new Regex(
            @"^\s*(\d+)\s+(day|week|month|year)s?\s+ago\s*$", RegexOptions.IgnoreCase);
    }
}
