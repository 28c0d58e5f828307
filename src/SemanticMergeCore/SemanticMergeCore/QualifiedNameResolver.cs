using System.Collections.Generic;
using System.Text;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    public static class QualifiedNameResolver
    {
        public static string GetQualifiedName(Declaration declaration, TreeNode tree)
        {
            List<Declaration> parentDeclarations = BuilderUtils.GetParentDeclarations(declaration, tree);

            // Fewer than two entries means no parent was found, so the bare identifier is the
            // name.
            if (parentDeclarations.Count < 2)
                return declaration.Identifier;

            // Drops the leading file entry, and before it a multi-file entry when present.
            RemoveFileDeclaration(parentDeclarations);

            StringBuilder qualifiedName = new StringBuilder();

            foreach (Declaration parentDeclaration in parentDeclarations)
            {
                if (parentDeclaration is FileDeclaration)
                {
                    qualifiedName.Append(((FileDeclaration)parentDeclaration).FileInfo.SymbolicName + FILE_SEPARATOR);
                }
                else qualifiedName.Append(parentDeclaration.Identifier + SEPARATOR);
            }

            // Strips the trailing SEPARATOR. File, N, C and method M give "N.C.M".
            qualifiedName.Remove(qualifiedName.Length - SEPARATOR.Length, SEPARATOR.Length);

            return qualifiedName.ToString();
        }

        static void RemoveFileDeclaration(List<Declaration> declarationList)
        {
            if (declarationList[0] is MultiFileDeclaration)
            {
                declarationList.RemoveAt(0);
            }

            declarationList.RemoveAt(0);
        }

        const string SEPARATOR = ".";
        const string FILE_SEPARATOR = " :";
    }
}
