/*
 * Holds the outcome of validating a new sync view and the values the dialog collects for creating
 * it.
 */
using System.Collections.Generic;

namespace PlasticGui.CreateSyncViewDialog
{
    public class CreateSyncViewValidationResult
    {
        public string SyncViewNameValidationError;
        public string SourceRepositoryNameValidationError;
        public string DestinationRepositoryNameValidationError;
        /// <summary>
        /// Set by whoever fills the result; it is not derived from the error fields.
        /// </summary>
        public bool IsOk;

        /// <summary>
        /// Joins the non-empty messages in the order name, source, destination with " | ". For
        /// example, a name error "A" and a destination error "B" give "A | B"; no errors give an
        /// empty string.
        /// </summary>
        public string GetErrorString()
        {
            List<string> errors = new List<string>();

            if (!string.IsNullOrEmpty(SyncViewNameValidationError))
                errors.Add(SyncViewNameValidationError);

            if (!string.IsNullOrEmpty(SourceRepositoryNameValidationError))
                errors.Add(SourceRepositoryNameValidationError);

            if (!string.IsNullOrEmpty(DestinationRepositoryNameValidationError))
                errors.Add(DestinationRepositoryNameValidationError);

            return string.Join(" | ", errors.ToArray());
        }
    }

    /// <summary>
    /// Plain container with public fields; it makes no check on the specs it holds.
    /// </summary>
    public class SyncViewCreationData
    {
        public string SyncViewName;
        public string SourceRepSpec;
        public string DestinationRepSpec;
        public bool Result;
    }
}
