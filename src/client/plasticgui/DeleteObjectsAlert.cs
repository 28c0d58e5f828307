/*
 * Builds and shows confirmation questions before branches, items, labels or code reviews are
 * deleted or hidden. Each Show method picks localized title and button texts and asks
 * GuiMessage.ShowQuestion. The methods that offer a Cancel button return true only when the
 * positive button is chosen, while ShowAlert uses a count-only message. All other message bodies
 * come from the six-argument CreateDeleteConfirmationMessage. It renders one item by name, and
 * several items as a count followed by a short numbered list when the count is small.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Text;

using Codice.Client.Commands;
using Codice.CM.Common;
using Codice.Client.Common;
using Codice.Utils;

namespace PlasticGui
{
    public static class DeleteObjectsAlert
    {
        public static bool ShowAlert(int count)
        {
            // Exactly one object gets the singular text. Any other count, including zero, fills
            // the plural template.
            return GuiMessage.ShowQuestion(
                PlasticLocalization.GetString(PlasticLocalization.Name.ConfirmDeleteTitle),
                count == 1 ?
                    PlasticLocalization.GetString(PlasticLocalization.Name.DeleteObjectsSingular) :
                    PlasticLocalization.GetString(PlasticLocalization.Name.DeleteObjectsPlural, count),
                PlasticLocalization.GetString(PlasticLocalization.Name.DeleteButton));
        }

        public static bool ShowHideBranchAlert(
            IList<BranchInfo> branchesToHide,
            string exceptionMessage) { 
            return GuiMessage.ShowQuestion(
                PlasticLocalization.GetString(PlasticLocalization.Name.DeleteBranchErrorHideBranchConfirmationTitle),
                BuildHideBranchConfirmationMessage(branchesToHide, exceptionMessage),
                PlasticLocalization.GetString(PlasticLocalization.Name.HideButton),
                PlasticLocalization.GetString(PlasticLocalization.Name.CancelButton)) == 
                GuiMessage.GuiMessageResponseButton.Positive;
        }

        public static bool ShowItemsAlert(
            string[] itemsToDelete)
        {
            return GuiMessage.ShowQuestion(
                PlasticLocalization.GetString(PlasticLocalization.Name.ConfirmDeleteTitle),
                BuildDeleteItemConfirmationMessage(itemsToDelete),
                PlasticLocalization.GetString(PlasticLocalization.Name.DeleteButton),
                PlasticLocalization.GetString(PlasticLocalization.Name.CancelButton)) == 
                GuiMessage.GuiMessageResponseButton.Positive;
        }

        public static bool ShowLabelsAlert(
            IList<MarkerExtendedInfo> labelsToDelete)
        {
            return GuiMessage.ShowQuestion(
                PlasticLocalization.GetString(PlasticLocalization.Name.ConfirmDeleteTitle),
                BuildDeleteLabelConfirmationMessage(labelsToDelete),
                PlasticLocalization.GetString(PlasticLocalization.Name.DeleteButton),
                PlasticLocalization.GetString(PlasticLocalization.Name.CancelButton)) == 
                GuiMessage.GuiMessageResponseButton.Positive;
        }

        public static bool ShowReviewsAlert(
            ReviewInfo reviewsToDelete)
        {
            return GuiMessage.ShowQuestion(
                PlasticLocalization.GetString(PlasticLocalization.Name.ConfirmDeleteTitle),
                BuildDeleteReviewConfirmationMessage(reviewsToDelete),
                PlasticLocalization.GetString(PlasticLocalization.Name.DeleteButton),
                PlasticLocalization.GetString(PlasticLocalization.Name.CancelButton)) == 
                GuiMessage.GuiMessageResponseButton.Positive;
        }

        static string BuildHideBranchConfirmationMessage(
            IList<BranchInfo> branchToDelete,
            string exceptionMessage)
        {
            StringBuilder sb = new StringBuilder();

            // The hide message reuses the branch list layout with no explanation endings. The
            // exception text is added only when a single branch is involved.
            sb.Append(BuildBranchConfirmationMessage(
                branchToDelete,
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.DeleteBranchErrorHideBranchConfirmationMessage)));

            if (branchToDelete.Count == 1 && !string.IsNullOrEmpty(exceptionMessage))
            {
                sb.AppendLine();
                sb.AppendLine(exceptionMessage);
            }

            sb.AppendLine();

            // The explanation template is filled with the singular or plural hide wording,
            // depending on the branch count.
            sb.Append(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.DeleteBranchErrorHideBranchConfirmationExplanation,
                    branchToDelete.Count == 1 ?
                        PlasticLocalization.GetString(
                            PlasticLocalization.Name.DeleteBranchErrorHideBranchConfirmationHideBranchSingular) :
                        PlasticLocalization.GetString(
                            PlasticLocalization.Name.DeleteBranchErrorHideBranchConfirmationHideBranchPlural)));

            return sb.ToString();
        }

        public static string BuildDeleteBranchConfirmationMessage(
            IList<BranchInfo> branchesToDelete)
        {
            // A null branch entry maps to a null name, which string concatenation later prints as
            // empty text.
            string[] branchNames = branchesToDelete.
                Select(x => x == null ? null : x.Name).ToArray();

            // Branch deletion adds a trailing explanation, in singular or plural form, after the
            // name or the count.
            return CreateDeleteConfirmationMessage(
                    branchNames,
                    PlasticLocalization.GetString(PlasticLocalization.Name.DeleteConfirmationMessage),
                    PlasticLocalization.GetString(PlasticLocalization.Name.DeleteBranchExplanationEndSingular),
                    PlasticLocalization.GetString(PlasticLocalization.Name.DeleteBranchExplanationEndPlural),
                    PlasticLocalization.GetString(PlasticLocalization.Name.Branch).ToLower(),
                    PlasticLocalization.GetString(PlasticLocalization.Name.Branches).ToLower());
        }

        /// <summary>
        /// Takes the caller's explanation and passes empty endings, so any closing text is appended
        /// by the caller.
        /// </summary>
        static string BuildBranchConfirmationMessage(
            IList<BranchInfo> branchesToDelete, 
            string explanation)
        {
            string[] branchNames = branchesToDelete.
                Select(x => x.Name).ToArray();

            return CreateDeleteConfirmationMessage(
                    branchNames,
                    explanation,
                    string.Empty,
                    string.Empty,
                    PlasticLocalization.GetString(PlasticLocalization.Name.Branch).ToLower(),
                    PlasticLocalization.GetString(PlasticLocalization.Name.Branches).ToLower());
        }

        static string BuildDeleteItemConfirmationMessage(string[] itemsToDelete)
        {
            return CreateDeleteConfirmationMessage(
                itemsToDelete,
                PlasticLocalization.GetString(PlasticLocalization.Name.Item).ToLower(),
                PlasticLocalization.GetString(PlasticLocalization.Name.Items).ToLower());
        }

        static string BuildDeleteLabelConfirmationMessage(IList<MarkerExtendedInfo> labelsToDelete)
        {
            string[] labelNames = labelsToDelete.
                Select(x => x.Name).ToArray();

            return CreateDeleteConfirmationMessage(
                    labelNames,
                    PlasticLocalization.GetString(
                        PlasticLocalization.Name.Label).ToLower(), 
                    PlasticLocalization.GetString(
                        PlasticLocalization.Name.Labels).ToLower());
        }

        static string BuildDeleteReviewConfirmationMessage(ReviewInfo reviewToDelete)
        {
            // A single review always takes the one-item path, so the empty plural label is never
            // used.
            return CreateDeleteConfirmationMessage(
                    new string[] { reviewToDelete.Title },
                    PlasticLocalization.GetString(
                        PlasticLocalization.Name.CodeReview).ToLower(), 
                    string.Empty);
        }

        /// <summary>
        /// Shorthand for messages that use the generic delete wording with no trailing explanation.
        /// </summary>
        static string CreateDeleteConfirmationMessage(
            string[] itemNames, 
            string stringTypeSingular, 
            string stringTypePlural)
        {
            return CreateDeleteConfirmationMessage(
                itemNames,
                PlasticLocalization.GetString(PlasticLocalization.Name.DeleteConfirmationMessage),
                string.Empty,
                string.Empty,
                stringTypeSingular,
                stringTypePlural);
        }

        static string CreateDeleteConfirmationMessage(
            string[] itemNames,
            string explanation,
            string explanationEndSingular,
            string explanationEndPlural,
            string stringTypeSingular,
            string stringTypePlural)
        {
            StringBuilder sb = new StringBuilder();

            // One item renders as explanation, lowercase type and name, then the optional ending
            // and a newline.
            if (itemNames.Length == 1)
            {
                sb.Append(
                    explanation + " " +
                    stringTypeSingular + " " +
                    itemNames[0]);

                if (!string.IsNullOrEmpty(explanationEndSingular))
                    sb.Append(" " + explanationEndSingular);

                sb.AppendLine();

                return sb.ToString();
            }

            // Several items render as explanation, count and plural type, then the optional
            // ending. Zero items also take this path and show a count of 0.
            sb.Append(
                explanation + " " +
                itemNames.Length + " " + 
                stringTypePlural);

            if (!string.IsNullOrEmpty(explanationEndPlural))
                sb.Append(" " + explanationEndPlural);

            // Above 20 items only the summary line is returned, with no newline or list.
            if (itemNames.Length > MAX_ITEMS_TO_SHOW)
                return sb.ToString();

            sb.AppendLine();
            sb.AppendLine();

            // Lists at most the first 3 names, numbered from 1, then adds a localized line for the
            // rest. With 5 items it shows names 1 to 3 and passes 2 to the others message.
            int maxToEnumerate = Math.Min(itemNames.Length, MAX_ITEMS_TO_ENUMERATE);
            for (int i = 0; i < maxToEnumerate; i++)
            {
                sb.AppendLine(" " + (i + 1) + ". " + itemNames[i]);
            }

            if (itemNames.Length > MAX_ITEMS_TO_ENUMERATE)
            {
                sb.AppendLine(PlasticLocalization.GetString(
                    PlasticLocalization.Name.DeleteOthersMessage, 
                    itemNames.Length - MAX_ITEMS_TO_ENUMERATE));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Counts from 4 to 20 show three names plus the remainder line. Counts of 2 or 3 list
        /// every name.
        /// </summary>
        static int MAX_ITEMS_TO_ENUMERATE = 3;
        static int MAX_ITEMS_TO_SHOW = 20;
    }
}
