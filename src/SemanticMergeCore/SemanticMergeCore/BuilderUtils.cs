using System.Collections.Generic;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    public static class BuilderUtils
    {
        public static List<Declaration> GetParentDeclarations(
            Declaration declaration,
            TreeNode root)
        {
            return GetParentDeclarations(
                declaration,
                root,
                GetParentDeclarationMode.IncludeParentsAndDeclaration);
        }

        /// <summary>
        /// Returns the chain outermost first, ending with the declaration itself. The declaration
        /// is included only in IncludeParentsAndDeclaration mode.
        /// </summary>
        public static List<Declaration> GetParentDeclarations(
            Declaration declaration,
            TreeNode root,
            GetParentDeclarationMode mode)
        {
            List<Declaration> declarationList = new List<Declaration>();

            if (mode == GetParentDeclarationMode.IncludeParentsAndDeclaration)
                declarationList.Add(declaration);

            TreeNode parent = null;
            Declaration current = declaration;

            while ((parent = TreeNodeFinder.FindParent(current.Id, root)) != null)
            {
                // Inserting at index 0 keeps the outermost ancestor first while the walk climbs.
                declarationList.Insert(0, parent.Declaration);
                current = parent.Declaration;
            }

            return declarationList;
        }
    }
}
