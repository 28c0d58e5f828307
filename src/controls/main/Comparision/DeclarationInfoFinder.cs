/*
 * Parses one file into a declaration tree once, then answers repeated lookups of the declaration
 * at a line, or at a line and column. Each lookup returns that declaration's info, or null when
 * none is found.
 */
using System;
using System.IO;

using Codice.CM.SemanticMerge;
using Codice.Tree;

namespace PlasticGui.WorkspaceWindow.MethodHistory
{
    public class DeclarationInfoFinder
    {
        public DeclarationInfoFinder(
            IParser parser,
            string filePath)
        {
            if (filePath == null)
                throw new ArgumentNullException("filePath");

            // The whole file is read here, so a missing or unreadable file fails the constructor
            // rather than a later lookup.
            string content = File.ReadAllText(filePath);

            mTree = parser.Parse(content);
        }

        public DeclarationInfo GetDeclarationInfo(
            int line, int column)
        {
            Declaration declaration =
                DeclarationFinder.FindDeclaration(mTree, line, column);

            if (declaration == null)
                return null;

            return DeclarationInfo.GetDeclarationInfo(
                declaration, mTree);
        }

        public DeclarationInfo GetDeclarationInfo(
            int line)
        {
            Declaration declaration =
                DeclarationFinder.FindDeclaration(mTree, line);

            if (declaration == null)
                return null;

            return DeclarationInfo.GetDeclarationInfo(
                declaration, mTree);
        }

        TreeNode mTree;
    }
}
