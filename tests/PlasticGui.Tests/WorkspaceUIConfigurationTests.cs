/*
 * Tests workspace UI configuration rules: how rules saved at the repository-wide global level and
 * the local workspace level are read back together and turned into branch explorer filters, and
 * how conditional format rules resolve to the GUIDs of the objects their conditions match. Each
 * test gets a fresh temporary folder used as the Plastic config folder, a new PlasticAPI, a
 * repository named "game" on a uniquely named server, and a workspace. Dispose resets the
 * configuration and removes all of these. ResetForTesting runs between each save and the next Get,
 * so each Get starts from the reset state.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Codice.Client.BaseCommands.BranchExplorer.ExplorerTree;
using Codice.Client.BaseCommands.BranchExplorer.Layout;
using Codice.Client.BaseCommands.Config;
using Codice.CM.Common;
using Codice.Utils;
using PlasticGui;
using PlasticGui.WorkspaceWindow.Configuration;
using Xunit;

namespace PlasticGui.Tests
{
    [Collection("PlasticAPI")]
    public class WorkspaceUIConfigurationTests : IDisposable
    {
        public WorkspaceUIConfigurationTests()
        {
            mTempFolder = Path.Combine(Path.GetTempPath(), "wkui-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(mTempFolder);
            // Points configuration reads and writes at the temporary folder, so the files these
            // tests save stay inside it and are removed with it.
            Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", Path.Combine(mTempFolder, "config"));
            WorkspaceUIConfiguration.ResetForTesting();

            Plastic.API = new PlasticAPI();
            // A new server name per test keeps the repositories and branches of different tests
            // apart.
            string server = "server-" + Guid.NewGuid().ToString("N") + ":8087";
            mRepSpec = Plastic.API.CreateRepository(server, "game").GetRepSpec();
            mWkInfo = Plastic.API.CreateWorkspace(Path.Combine(mTempFolder, "wk"), "wk", mRepSpec.ToString());
        }

        public void Dispose()
        {
            WorkspaceUIConfiguration.ResetForTesting();
            Plastic.API = null;
            Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", null);
            Directory.Delete(mTempFolder, true);
        }

        [Fact]
        public void GlobalInclusionRuleAndLocalFormatRuleMakeTheExplorerFilters()
        {
            BranchInfo main = Plastic.API.GetMainBranch(mRepSpec);
            BranchInfo task = Plastic.API.CreateChildBranch(mRepSpec, main, "task001", "menu");
            Plastic.API.CreateChildBranch(mRepSpec, main, "task002", "level");

            WorkspaceUIConfiguration global = WorkspaceUIConfiguration.Get(mWkInfo);
            // The global level gets one inclusion rule that keeps only /main/task001.
            global.Rules = new List<Rule> { NewRule(Rule.Type.InclusionRule, "name = '/main/task001'") };
            // Asks for the repository-specific global file named "plastic.workspaceui"; its parent
            // folder is created next so the writer has somewhere to put it.
            string globalPath = GlobalConfig.Instance.GetGlobalConfigFileNameForRepository(
                mRepSpec, string.Empty, "plastic.workspaceui", true);
            Directory.CreateDirectory(Path.GetDirectoryName(globalPath));
            WorkspaceUIConfigurationWriter.Write(global, new ConfigurationFile(globalPath));
            WorkspaceUIConfiguration.ResetForTesting();

            WorkspaceUIConfiguration local = WorkspaceUIConfiguration.Get(mWkInfo);
            // Adds the default changeset conditional format rule to whatever rules Get returned
            // and saves them at the local level.
            local.Rules.Add(NewRule(Rule.Type.ConditionalFormat, DefaultConditionalFormatConditions.GetDefaultCondition(
                Rule.Type.ConditionalFormat, Rule.FormattedObject.Changeset)));
            local.Save(mWkInfo);
            WorkspaceUIConfiguration.ResetForTesting();

            WorkspaceUIConfiguration config = WorkspaceUIConfiguration.Get(mWkInfo);
            Rule formatRule = config.Rules.Find(rule => rule.RuleType == Rule.Type.ConditionalFormat);
            FilterCollection filters = ObtainFilters.FromRules(mWkInfo, mRepSpec, config.Rules);

            // One included filter listing only task001's GUID shows the global inclusion rule is
            // still in effect after the local save.
            Assert.Equal(new[] { task.GUID }, Assert.Single(filters.IncludedFilters).BranchGuids);
            // The default changeset format condition is "owner = 'me'".
            Assert.Equal("owner = 'me'", formatRule.Condition);
            Assert.Equal(
                PlasticLocalization.GetString(PlasticLocalization.Name.ConditionalChangesetFormatText),
                ConditionalFormatRuleText.ForTitle(formatRule.RuleType, formatRule.FormatTarget));

            BrExTree tree;
            BrExLayout layout = Plastic.API.GetBranchExplorerLayout(
                mWkInfo, mRepSpec, filters, config.DisplayOptions, WorkingObjectInfo.Empty, out tree);
            // Of main, task001 and task002, only task001 is drawn, so the filters reach the
            // explorer layout.
            Assert.Equal("/main/task001", Assert.Single(layout.BranchDraws).Caption);
        }

        [Fact]
        public void FormatRuleGuidsAreTheObjectsItsConditionFinds()
        {
            BranchInfo main = Plastic.API.GetMainBranch(mRepSpec);
            BranchInfo task = Plastic.API.CreateChildBranch(mRepSpec, main, "task001", "menu");

            // Starts from the default condition for an inclusion rule on branches. Retargeted to
            // Branch, it matches only main in this repository.
            Rule rule = NewRule(Rule.Type.ConditionalFormat, DefaultConditionalFormatConditions.GetDefaultCondition(
                Rule.Type.InclusionRule, Rule.FormattedObject.Branch));
            rule.FormatTarget = Rule.FormattedObject.Branch;

            Assert.Equal(new HashSet<Guid> { main.GUID }, RuleObjectGuids.GetForRule(rule, mRepSpec, mWkInfo));
            rule.Condition = "name = 'task001'";
            Assert.Equal(new HashSet<Guid> { task.GUID }, RuleObjectGuids.GetForRule(rule, mRepSpec, mWkInfo));

            // An incomplete condition gives an empty set rather than an exception.
            rule.Condition = "name = ";
            Assert.Empty(RuleObjectGuids.GetForRule(rule, mRepSpec, mWkInfo));

            rule.Condition = DefaultConditionalFormatConditions.GetDefaultCondition(rule.RuleType, rule.FormatTarget);
            Assert.Equal(new HashSet<Guid> { main.GUID }, RuleObjectGuids.GetForRule(rule, mRepSpec, mWkInfo));

            // Two labels exist, but only BL1 gets publish-status set to PUBLISHED. The default
            // label format condition must match BL1 alone.
            MarkerInfo published = Plastic.API.MkLabel(mRepSpec, "BL1", 0, "");
            Plastic.API.MkLabel(mRepSpec, "BL2", 0, "");
            AttributeInfo status = Plastic.API.CreateAttribute(mRepSpec, "publish-status", "");
            Plastic.API.SetAttribute(mRepSpec, status.Id, published.Id, "PUBLISHED");
            rule.FormatTarget = Rule.FormattedObject.Label;
            rule.Condition = DefaultConditionalFormatConditions.GetDefaultCondition(rule.RuleType, rule.FormatTarget);
            Assert.Equal(new HashSet<Guid> { published.GUID }, RuleObjectGuids.GetForRule(rule, mRepSpec, mWkInfo));
        }

        /// <summary>
        /// Builds an enabled rule whose description is the type name. The format target is
        /// Changeset for conditional formats and Branch for any other type.
        /// </summary>
        static Rule NewRule(Rule.Type type, string condition)
        {
            Rule result = new Rule();
            result.Enabled = true;
            result.RuleType = type;
            result.Condition = condition;
            result.Description = type.ToString();
            result.FormatTarget = type == Rule.Type.ConditionalFormat ?
                Rule.FormattedObject.Changeset : Rule.FormattedObject.Branch;
            return result;
        }

        readonly string mTempFolder;
        readonly RepositorySpec mRepSpec;
        readonly WorkspaceInfo mWkInfo;
    }
}
