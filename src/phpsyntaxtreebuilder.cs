/*
 * Parses PHP by running an external parser executable through the ExternalSyntaxTreeBuilder base.
 * Before each parse it sets PHP-specific rules on the shared Declaration statics. A static
 * constructor builds the two alias lists that say which declaration kinds may not be moved and
 * which may not be renamed.
 */
using System.Collections.Generic;

using Codice.Tree;
using Codice.LogWrapper;

namespace Codice.CM.SemanticMerge
{
    public class PHPSyntaxTreeBuilder : ExternalSyntaxTreeBuilder
    {
        public PHPSyntaxTreeBuilder(bool isParserLogEnabled) : base(isParserLogEnabled)
        {
            // The default runner info gives only the parser executable's name; its first argument
            // is null.
            mParserRunner.SetDefaultRunnerInfo(new ParserRunnerInfo(null, PHP_PARSER));
        }
      
        public override TreeNode Parse(string code, FileDescriptor descriptor)
        {
            SemanticTimer.Get().StartTimer(SemanticTimer.Type.PHPParser_BuildPlasticTrees);
          
            mLog.DebugFormat("Obtaining the syntax tree from the descriptor file");

            try
            {
                // These statics are shared with the other builders, so they are set again on every
                // call, before the tree is built.
                Declaration.BEGIN_SEPARATOR = "{";
                Declaration.NOT_ALLOWED_MOVE_ALIASES = mNotAllowedMoveAliases;
                Declaration.NOT_ALLOWED_RENAME_ALIASES = mNotAllowedRenameAliases;
                Declaration.EQUAL_ALIASES = null;
                PropertyDeclaration.BODY_KEYWORDS = null;

                return GetProcessFile(Language.PHP, code, descriptor, mIsParserLogEnabled);
            }
            catch (System.Exception ex)
            {
                // Failures are logged at debug level and the caller gets null instead of a tree.
                mLog.DebugFormat("Error obtaining the syntax tree from the descriptor file: {0}", 
                    ex.Message);
                mLog.DebugFormat("Stack trace: {0}", ex.StackTrace);
                return null;
            }
            finally
            {
                SemanticTimer.Get().StopTimer(SemanticTimer.Type.PHPParser_BuildPlasticTrees);
            }
        }

        static readonly List<string> mNotAllowedMoveAliases;
        static readonly List<string> mNotAllowedRenameAliases;


        /// <summary>
        /// The move list holds the includes, use, namespace, the field aliases and the directives.
        /// The rename list leaves out namespace and the field aliases, so those kinds can be
        /// renamed but not moved. Class, interface, method and function appear in neither list.
        /// </summary>
        static PHPSyntaxTreeBuilder()
        {
            mNotAllowedMoveAliases = new List<string>();
            mNotAllowedMoveAliases.AddRange(PHPDeclarationAlias.IncludeAliases);
            mNotAllowedMoveAliases.Add(PHPDeclarationAlias.Use);
            mNotAllowedMoveAliases.Add(PHPDeclarationAlias.Namespace);
            mNotAllowedMoveAliases.AddRange(PHPDeclarationAlias.FieldAliases);
            mNotAllowedMoveAliases.AddRange(PHPDeclarationAlias.DirectiveAliases);

            mNotAllowedRenameAliases = new List<string>();
            mNotAllowedRenameAliases.AddRange(PHPDeclarationAlias.IncludeAliases);
            mNotAllowedRenameAliases.Add(PHPDeclarationAlias.Use);
            mNotAllowedRenameAliases.AddRange(PHPDeclarationAlias.DirectiveAliases);
        }

        static readonly ILog mLog = LogManager.GetLogger("PHPSyntaxTreeBuilder");

        const string PHP_PARSER = "phpparser.exe";
    }
}
