// Stand-in for ChangeTypesClassifier of the client core (Codice.Client.BaseCommands): the pending-changes category of a change.
using Codice.CM.Common;

namespace Codice.Client.BaseCommands
{
    public static class ChangeTypesClassifier
    {
        public static bool IsInAddedCategory(ChangeTypes types)
        {
            return ChangeTypesOperator.ContainsAny(types, ChangeTypes.Added | ChangeTypes.Private);
        }

        public static bool IsInDeletedCategory(ChangeTypes types)
        {
            return ChangeTypesOperator.ContainsAny(types,
                ChangeTypes.Deleted | ChangeTypes.LocallyDeleted | ChangeTypes.Removed | ChangeTypes.RemovedKept);
        }

        public static bool IsInMovedCategory(ChangeTypes types)
        {
            return ChangeTypesOperator.ContainsAny(types, ChangeTypes.Moved | ChangeTypes.MovedChanged);
        }

        public static bool IsInLocallyMovedCategory(ChangeTypes types)
        {
            return ChangeTypesOperator.ContainsAny(types, ChangeTypes.MovedChanged);
        }

        public static bool IsInModifiedCategory(ChangeTypes types)
        {
            return ChangeTypesOperator.ContainsAny(types,
                ChangeTypes.Changed | ChangeTypes.CheckedOut | ChangeTypes.Copy | ChangeTypes.Replaced);
        }
    }
}
