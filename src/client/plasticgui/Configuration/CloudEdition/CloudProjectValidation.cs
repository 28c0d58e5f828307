/*
 * Collects one message per invalid field of the cloud project dialog and joins the non-empty ones
 * for display. IsOk is set by the validator on its own and is not derived from the messages.
 */
using System.Collections.Generic;

namespace PlasticGui.Configuration.CloudEdition
{
    public class CloudProjectValidationResult
    {
        public string CloudRepositoryValidationError;
        public string LocalRepositoryNameValidationError;
        public string WorkspaceNameValidationError;
        public string WorkspacePathValidationError;
        public bool IsOk;

        /// <summary>
        /// Null or empty messages are skipped. For example, if only the workspace name and path
        /// fail, the result is "nameError | pathError"; with no errors it is an empty string.
        /// </summary>
        public string GetErrorString()
        {
            List<string> result = new List<string>();

            if (!string.IsNullOrEmpty(CloudRepositoryValidationError))
                result.Add(CloudRepositoryValidationError);

            if (!string.IsNullOrEmpty(LocalRepositoryNameValidationError))
                result.Add(LocalRepositoryNameValidationError);

            if (!string.IsNullOrEmpty(WorkspaceNameValidationError))
                result.Add(WorkspaceNameValidationError);

            if (!string.IsNullOrEmpty(WorkspacePathValidationError))
                result.Add(WorkspacePathValidationError);

            return string.Join(" | ", result.ToArray());
        }
    }
}
