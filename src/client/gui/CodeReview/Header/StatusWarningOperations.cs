/*
 * Decides whether an approved code review still has open items and builds the localized warning
 * for it. SetData must be called first, because ShouldShowWarning and GetWarningMessage both read
 * the counts it stores. The message is a detail sentence, picked by which counts are positive and
 * whether each is exactly one, followed by a localized question after a single space.
 */
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.CodeReview.Header
{
    public class StatusWarningOperations
    {
        public void SetData(int numOfPendingChanges, int numOfPendingQuestions)
        {
            mNumOfPendingChanges = numOfPendingChanges;
            mNumOfPendingQuestions = numOfPendingQuestions;
        }

        /// <summary>
        /// Returns true only when the status is Approved and at least one stored count is non-zero;
        /// any other status never warns, whatever the counts.
        /// </summary>
        public bool ShouldShowWarning(CodeReviewStatus status)
        {
            if (status != CodeReviewStatus.Approved)
                return false;

            return mNumOfPendingChanges != 0 || mNumOfPendingQuestions != 0;
        }

        public string GetWarningMessage()
        {
            string detailMessage = GetDetailMessage(
                mNumOfPendingChanges, mNumOfPendingQuestions);

            return string.Format("{0} {1}",
                detailMessage,
                PlasticLocalization.GetString(PlasticLocalization.Name.UpdateStatusQuestion));
        }

        /// <summary>
        /// A pair of positive counts goes to the combined message. Otherwise a positive change
        /// count wins, singular for exactly one. Otherwise the question count decides, and any
        /// question count other than one, zero included, lands in the plural branch with that
        /// value.
        /// </summary>
        static string GetDetailMessage(
            int numOfPendingChanges, int numOfPendingQuestions)
        {
            if (numOfPendingChanges > 0 && numOfPendingQuestions > 0)
            {
                return GetUpdateStatusPendingChangesAndQuestionsMessage(
                    numOfPendingChanges, numOfPendingQuestions);
            }

            if (numOfPendingChanges > 0)
            {
                if (numOfPendingChanges == 1)
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.UpdateStatusPendingChangesSingular);

                return PlasticLocalization.GetString(
                    PlasticLocalization.Name.UpdateStatusPendingChangesPlural,
                    numOfPendingChanges);
            }

            if (numOfPendingQuestions == 1)
                return PlasticLocalization.GetString(
                    PlasticLocalization.Name.UpdateStatusPendingQuestionsSingular);

            return PlasticLocalization.GetString(
                PlasticLocalization.Name.UpdateStatusPendingQuestionsPlural,
                numOfPendingQuestions);
        }

        /// <summary>
        /// Chooses among four combined strings so each noun is singular or plural. For example, 3
        /// changes and 1 question reach the third branch, which formats only the change count, 3.
        /// </summary>
        static string GetUpdateStatusPendingChangesAndQuestionsMessage(
            int numOfPendingChanges, int numOfPendingQuestions)
        {
            if (numOfPendingChanges == 1 && numOfPendingQuestions == 1)
                return PlasticLocalization.GetString(
                    PlasticLocalization.Name.UpdateStatusPendingChangeAndQuestion);

            if (numOfPendingChanges == 1)
                return PlasticLocalization.GetString(
                    PlasticLocalization.Name.UpdateStatusPendingChangeAndQuestions,
                    numOfPendingQuestions);

            if (numOfPendingQuestions == 1)
                return PlasticLocalization.GetString(
                    PlasticLocalization.Name.UpdateStatusPendingChangesAndQuestion,
                    numOfPendingChanges);

            return PlasticLocalization.GetString(
                PlasticLocalization.Name.UpdateStatusPendingChangesAndQuestions,
                numOfPendingChanges, numOfPendingQuestions);
        }

        int mNumOfPendingChanges;
        int mNumOfPendingQuestions;
    }
}
