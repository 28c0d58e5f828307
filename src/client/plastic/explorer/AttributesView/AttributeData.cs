/*
 * Carries one attribute create-or-rename request: the target repository, an optional existing
 * attribute, the new name and comment, and a Result flag that starts false.
 */
using System;

using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.QueryViews.Attributes
{
    public struct AttributeData
    {
        public bool Result;
        public RepositorySpec RepSpec;

        internal AttributeInfo AttributeInfo;
        public string NewName;
        internal string NewComment;

        public AttributeData(RepositorySpec repSpec, AttributeInfo attributeInfo, string newName, string newComment)
        {
            Result = false;
            RepSpec = repSpec;
            AttributeInfo = attributeInfo;
            // Trimmed so the name check and the unchanged-name comparison ignore surrounding
            // spaces; a null name throws here.
            NewName = newName.Trim();
            NewComment = newComment;
        }
    }
}
