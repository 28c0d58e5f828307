/*
 * Scores how far a node has changed from a base node as changes per unit, where 0 is unchanged and
 * infinity means no match. A plain declaration is scored by the declaration measurer alone. A
 * container adds its own change, weighted by its share of the node's words, and the share of words
 * lost in deleted children, found by diffing the children with TextDiffNode. Word counts use the
 * same separators as BodyDiffComparableProxy.
 */
using System;
using System.Collections.Generic;
using Codice.Utils;

using Codice.CM.Client.Differences;

namespace Codice.CM.SemanticMerge
{
    internal class NodeModificationMeasurer
    {
        internal NodeModificationMeasurer(
            ManualMatches manualMatches, 
            DeclarationModificationMeasurer declarationModificationMeasurer)
        {
            mManualMatches = manualMatches;
            mDeclarationModificationMeasurer = declarationModificationMeasurer;
        }

        internal double GetMatchingRatio(
            Codice.Tree.TreeNode baseNode, 
            Codice.Tree.TreeNode node,
            double maxAllowedChangesPerUnit,
            TextComparer.Settings textSettings,
            IFormatter formatter)
        {
            double attrsChangesPerUnit = GetMatchingRatio(
                baseNode.Declaration, node.Declaration, maxAllowedChangesPerUnit);

            if (!Codice.Tree.ContainerDeclaration.IsContainer(node.Declaration))
                return attrsChangesPerUnit;

            double nodeWeight = GetNodeWeight(baseNode);

            // The declaration change is scaled by the declaration text's share of the node's
            // words. For example, 0.5 changes per unit, a 20-word declaration and a 100-word node
            // give 0.5 × 20 / 100 = 0.1. A zero change skips the arithmetic and gives 0.
            double childPercent = 
                (attrsChangesPerUnit == 0) ? 0 :
                    attrsChangesPerUnit * GetDeclarationWeight(baseNode.Declaration) / nodeWeight;

            return childPercent + GetMatchingRatioChildren(
                baseNode, node, nodeWeight, textSettings, formatter);
        }

        double GetMatchingRatio(
            Codice.Tree.Declaration baseDeclaration, 
            Codice.Tree.Declaration declaration, 
            double maxAllowedChangesPerUnit)
        {
            // Declarations of different types never match, so they score positive infinity.
            if (!DeclarationComparer.EqualsType(baseDeclaration, declaration))
                return double.PositiveInfinity;

            return mDeclarationModificationMeasurer.
                GetChangesPerUnit(baseDeclaration, declaration, maxAllowedChangesPerUnit);
        }

        double GetMatchingRatioChildren(
            Codice.Tree.TreeNode baseNode, 
            Codice.Tree.TreeNode node, 
            double nodeWeight,
            TextComparer.Settings textSettings,
            IFormatter formatter)
        {
            // If either side has no children, this part is positive infinity, so the container's
            // total cannot be finite.
            if (!baseNode.HasChildren || !node.HasChildren) 
                return double.PositiveInfinity;

            TextDiffNode differencer = new TextDiffNode(
                mManualMatches, mDeclarationModificationMeasurer);

            differencer.Diff(baseNode, node, textSettings, formatter);

            // This check comes after the children diff has run. Equal ids return negative
            // infinity, which makes the total negative infinity for any finite declaration part.
            if (node.Declaration.Id == baseNode.Declaration.Id)
                return double.NegativeInfinity;

            // For example, deleted children of 30 and 10 words in a 100-word base node give 40 /
            // 100 = 0.4.
            return GetDeletedChildrenWeight(baseNode, differencer.DifferencesCache) / nodeWeight;
        }

        double GetDeletedChildrenWeight(
            Codice.Tree.TreeNode node, DifferenceNodesCache differences)
        {
            if (!differences.HasDeleted)
                return 0;

            double deletedWeight = 0;

            foreach (KeyValuePair<Codice.Tree.TreeNode, Codice.Tree.TreeNode> entry
                in differences.GetDeletedDictionary())
            {
                // Only deletions whose recorded value has the base node's Id are counted;
                // deletions under other nodes are skipped.
                if(entry.Value.Declaration.Id != node.Declaration.Id)
                    continue;

                deletedWeight += GetNodeWeight(entry.Key);
            }

            return deletedWeight;
        }

        // the size of the source code text
        double GetNodeWeight(Codice.Tree.TreeNode node)
        {
            return CountWords(node.GetFullText());
        }

        double GetDeclarationWeight(Codice.Tree.Declaration declaration)
        {
            return CountWords(declaration.GetText());
        }

        long CountWords(string text)
        {
            // The split is timed under its own SemanticTimer entry.
            SemanticTimer.Get().StartTimer(
                SemanticTimer.Type.NodeModificationMeasurer_CountWords);

            int count = text.Split(
                BodyDiffComparableProxy.WORD_SEPARATOR_CHARS,
                StringSplitOptions.RemoveEmptyEntries).Length;

            SemanticTimer.Get().StopTimer(
                SemanticTimer.Type.NodeModificationMeasurer_CountWords);

            return count;
        }

        ManualMatches mManualMatches;
        DeclarationModificationMeasurer mDeclarationModificationMeasurer;
    }
}
