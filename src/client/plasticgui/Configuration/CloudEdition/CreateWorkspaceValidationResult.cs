/*
 * Holds the per-field messages from CreateWorkspaceValidation and joins the non-empty ones with "
 * | " for display; IsOk is set separately by the validator.
 */
using System.Collections.Generic;

namespace PlasticGui.Configuration.CloudEdition
{
    public class CreateWorkspaceValidationResult
    {
        public string RepositoryNameValidationError;
        public string WorkspaceNameValidationError;
        public string WorkspacePathValidationError;
        public bool IsOk;

        /// <summary>
        /// The order is repository, then name, then path; for example, an empty repository alone
        /// gives just its own message.
        /// </summary>
        public string GetErrorString()
        {
            List<string> result = new List<string>();

            if (!string.IsNullOrEmpty(RepositoryNameValidationError))
                result.Add(RepositoryNameValidationError);

            if (!string.IsNullOrEmpty(WorkspaceNameValidationError))
                result.Add(WorkspaceNameValidationError);

            if (!string.IsNullOrEmpty(WorkspacePathValidationError))
                result.Add(WorkspacePathValidationError);

            return string.Join(" | ", result.ToArray());
        }
    }
}
