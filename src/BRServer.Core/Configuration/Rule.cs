/*
 * Mutable data holder for one rule: its kind, on/off state, label, query condition, the object it
 * formats, its color and a RelatedBranchFlags options set.
 */
using CodiceApp;

using Codice.Client.BaseCommands.BranchExplorer.Layout;

namespace PlasticGui.WorkspaceWindow.Configuration
{
    public class Rule
    {
        public enum Type
        {
            NonIntegrated,
            ConditionalFormat,
            CurrentBranchFormat,
            ExclusionRule,
            InclusionRule,
            None
        }

        public enum FormattedObject
        {
            Branch,
            Changeset,
            Label
        }

        public bool Enabled;
        public Type RuleType;
        public string Description;
        public string Condition;
        public FormattedObject FormatTarget;
        public ColorRGB Color;
        /// <summary>
        /// Compared by RuleEquals only for rules that are not ConditionalFormat.
        /// </summary>
        public RelatedBranchFlags Options;
    }
}
