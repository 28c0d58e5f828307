/*
 * Supplies the default condition text for a new rule by type and format target, and recognizes
 * whether a condition is still one of those five defaults.
 */
namespace PlasticGui.WorkspaceWindow.Configuration
{
    public static class DefaultConditionalFormatConditions
    {
        public const string BranchCondition = "changesets >= '1 months ago'";
        public const string ChangesetCondition = "owner = 'me'";
        public const string LabelCondition = "attribute = 'publish-status' and attrvalue = 'PUBLISHED'";
        public const string ExclusionDefaultCondition = "name = 'YOUR_BRANCH_NAME_HERE'";
        public const string InclusionDefaultCondition = "name = '/main'";

        public static string GetDefaultCondition(Rule.Type type, Rule.FormattedObject formatTarget)
        {
            // Inclusion and exclusion get fixed conditions whatever the format target.
            if(type == Rule.Type.ExclusionRule)
                return ExclusionDefaultCondition;

            if (type == Rule.Type.InclusionRule)
                return InclusionDefaultCondition;

            // Types other than ConditionalFormat, such as NonIntegrated or CurrentBranchFormat,
            // have no default condition.
            if (type != Rule.Type.ConditionalFormat)
                return string.Empty;

            switch(formatTarget)
            {
                case Rule.FormattedObject.Changeset:
                    return ChangesetCondition;
                case Rule.FormattedObject.Label:
                    return LabelCondition;
                default:
                    return BranchCondition;
            }
        }

        /// <summary>
        /// Exact ordinal comparison: a default that differs only in case or spacing returns false,
        /// and so does null.
        /// </summary>
        public static bool IsDefaultCondition(string condition)
        {
            return condition == BranchCondition ||
                condition == ChangesetCondition ||
                condition == LabelCondition ||
                condition == ExclusionDefaultCondition ||
                condition == InclusionDefaultCondition;
        }
    }
}
