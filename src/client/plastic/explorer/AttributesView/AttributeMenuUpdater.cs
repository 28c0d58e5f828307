/*
 * Maps the selection count to the allowed menu operations: 0 gives Create only, 2 or more add
 * Delete, and exactly 1 adds Delete, Edit and ViewPermissions.
 */
namespace PlasticGui.WorkspaceWindow.QueryViews.Attributes
{
    public static class AttributeMenuUpdater
    {
        public static AttributeMenuOperations GetAvailableMenuOperations(int selectedAttributesCount)
        {
            AttributeMenuOperations result = AttributeMenuOperations.Create;

            if (selectedAttributesCount == 0)
                return result;

            result |= AttributeMenuOperations.Delete;

            if (selectedAttributesCount > 1)
                return result;

            return result | AttributeMenuOperations.Edit | AttributeMenuOperations.ViewPermissions;
        }
    }
}
