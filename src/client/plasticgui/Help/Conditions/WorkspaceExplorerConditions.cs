/*
 * Builds the named conditions that the help system evaluates for the workspace explorer view. Most
 * are added through SecureCondition.Add with a lambda. The checkout count is added directly from
 * the event counter, and the event-based conditions are grouped in AddConditionsFromEvents.
 */
using System;
using System.Collections.Generic;

using Codice.CM.Common;

namespace PlasticGui.Help.Conditions
{
    public static class WorkspaceExplorerConditions
    {
        public static List<Condition> Get(GuiHelpEvents events, WorkspaceInfo wkInfo, IPlasticAPI api)
        {
            List<Condition> result = new List<Condition>();

            // The repository spec is fetched once, outside any SecureCondition.Add call, and
            // shared by the "repository-empty" and "lockrules" lambdas.
            RepositorySpec repSpec = api.GetRepositorySpec(wkInfo);

            SecureCondition.Add(
                "working-on-changeset",
                () => IsWorkingOnChangesetCondition.Evaluate(wkInfo, api),
                result);

            SecureCondition.Add(
                "workspace-gluon", 
                () => api.IsGluonWorkspace(wkInfo), result);

            SecureCondition.Add(
                "workspace-empty", 
                () => IsEmptyWorkspaceCondition.Evaluate(wkInfo.ClientPath), result);

            SecureCondition.Add(
                "repository-empty", 
                () => IsEmptyRepositoryCondition.Evaluate(wkInfo, repSpec, api), result);

            SecureCondition.Add(
                "workspace-controlled-content",
                () => WorkspaceHasControlledContentsCondition.Evaluate(wkInfo, api), result);

            // Added as a plain Condition holding the count of "items-checkout" events rather than
            // as a lambda, so the count is read at this point.
            result.Add(new Condition(
                "wkexpl-checkouts-count",
                events.GetEventCount("items-checkout")));

            SecureCondition.Add(
                "lockrules",
                () => HasLockRulesCondition.Evaluate(repSpec, api), result);
                
            // A single UtcNow value is taken here and captured by every event-based lambda, so
            // those conditions share one reference time.
            AddConditionsFromEvents(events, wkInfo, DateTime.UtcNow, result);

            return result;
        }

        static void AddConditionsFromEvents(
            GuiHelpEvents events,
            WorkspaceInfo wkInfo,
            DateTime now,
            List<Condition> result)
        {
            SecureCondition.Add(
                "workspace-is-updated-from-items-view", 
                () => WorkspaceConditions.IsWorkspaceUpdatedFromItemsView(events), result);

            SecureCondition.Add(
                "workspace-unity", 
                () => UnityConditions.IsUnityWorkspace(wkInfo.ClientPath, events, now), result);

            SecureCondition.Add(
                "ignorerules-unity", 
                () => UnityConditions.AreAllIgnoredRulesDefined(wkInfo, events, now), result);

            SecureCondition.Add(
                "workspace-visualstudio",
                () => VisualStudioConditions.IsVisualStudioWorkspace(wkInfo.ClientPath, events, now), result);

            SecureCondition.Add(
                "ignorerules-visualstudio", 
                () => VisualStudioConditions.AreAllIgnoredRulesDefined(wkInfo, events, now), result);
        }
    }
}
