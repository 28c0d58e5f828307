/*
 * Maps rule types and format targets to localized text for titles, help and descriptions of rules.
 * Types without a title of their own yield an empty string, and any format target that is not
 * listed falls back to the branch variant.
 */
using PlasticGui;

namespace PlasticGui.WorkspaceWindow.Configuration
{
    public static class ConditionalFormatRuleText
    {
        /// <summary>
        /// CurrentBranchFormat, NonIntegrated, None and any other unlisted value all give an empty
        /// title; only conditional-format, inclusion and exclusion rules get text.
        /// </summary>
        public static string ForTitle(Rule.Type type, Rule.FormattedObject formatTarget)
        {
            switch (type)
            {
                case Rule.Type.CurrentBranchFormat:
                    return string.Empty;
                case Rule.Type.ConditionalFormat:
                    return ForConditionalFormatTitle(formatTarget);
                case Rule.Type.NonIntegrated:
                    return string.Empty;
                case Rule.Type.InclusionRule:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.InclusionRuleText);
                case Rule.Type.ExclusionRule:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.ExclusionRuleText);
                default:
                    return string.Empty;
            }
        }

        public static string ForConditionalFormatTitle(
            Rule.FormattedObject formattedObject)
        {
            // Starts from the branch text, so an unlisted enum value, for example an integer cast
            // to FormattedObject, still gets the branch title.
            PlasticLocalization.Name name = PlasticLocalization.Name.ConditionalBranchFormatText;

            switch (formattedObject)
            {
                case Rule.FormattedObject.Changeset:
                    name = PlasticLocalization.Name.ConditionalChangesetFormatText;
                    break;
                case Rule.FormattedObject.Label:
                    name = PlasticLocalization.Name.ConditionalLabelFormatText;
                    break;
                case Rule.FormattedObject.Branch:
                    name = PlasticLocalization.Name.ConditionalBranchFormatText;
                    break;
            }

            return PlasticLocalization.GetString(name);
        }

        public static string ForHelp(Rule.FormattedObject formattedObject)
        {
            // Starts from the branch help, so an unlisted target falls back to it, as in
            // ForConditionalFormatTitle.
            PlasticLocalization.Name name = PlasticLocalization.Name.ConditionalBranchRulesHelp;

            switch (formattedObject)
            {
                case Rule.FormattedObject.Changeset:
                    name = PlasticLocalization.Name.ConditionalChangesetRulesHelp;
                    break;
                case Rule.FormattedObject.Label:
                    name = PlasticLocalization.Name.ConditionalLabelRulesHelp;
                    break;
                case Rule.FormattedObject.Branch:
                    name = PlasticLocalization.Name.ConditionalBranchRulesHelp;
                    break;
            }

            return PlasticLocalization.GetString(name);
        }

        /// <summary>
        /// The two built-in rule types always get fixed localized text, and any description passed
        /// in is ignored for them. Other types use the given description, or the generic type text
        /// when it is null or empty. Example: (InclusionRule, "") gives the TypeDescription string.
        /// </summary>
        public static string ForDescription(
            Rule.Type type,
            string defaultDescription)
        {
            if (type == Rule.Type.CurrentBranchFormat)
                return (PlasticLocalization.GetString(PlasticLocalization.Name.ActiveBranches));

            if (type == Rule.Type.NonIntegrated)
                return (PlasticLocalization.GetString(PlasticLocalization.Name.BranchesWithPendingIntegrations));

            if (!string.IsNullOrEmpty(defaultDescription))
                return defaultDescription;

            return PlasticLocalization.GetString(PlasticLocalization.Name.TypeDescription);
        }
    }
}
