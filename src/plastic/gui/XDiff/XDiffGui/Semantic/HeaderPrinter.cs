/*
 * Builds the one-line header text shown for a declaration, in a format chosen by language. The
 * factory returns the UML-style printer for Java, C# and VB and the identifier printer for any
 * other language. Both printers return an empty string for null and label a file declaration as
 * "[file] name" or "file footer". Any other declaration gets "[Alias] ...", where the UML printer
 * adds the type, parameter types and return type when the declaration exposes them.
 */
using System.Collections.Generic;
using System.Text;

using Codice.Tree;

namespace XDiffGui.Semantic
{
    public static class HeaderPrinterFactory
    {
        public static IHeaderPrinter CreateHeaderPrinter(Language language)
        {
            Language currentLanguage = language;
            // The default branch covers External and any language not listed above.
            switch(currentLanguage)
            {
                case Language.Java:
                case Language.CSharp:
                case Language.VB:
                    return new UMLHeaderPrinter();
                case Language.External:
                default:
                    return new IdentifierHeaderPrinter();
            }
        }
    }

    public class IdentifierHeaderPrinter : IHeaderPrinter
    {
        public string Print(Declaration declaration)
        {            
            if (declaration == null)
                return string.Empty;
            
            if (declaration is FileDeclaration)
            {
                return GetFileName((FileDeclaration)declaration);
            }

            // Produces, for example, "[Alias] Identifier", with no type or parameter details.
            return string.Format("[{0}] {1}", declaration.Alias, declaration.Identifier);
        }

        string GetFileName(FileDeclaration declaration)
        {
            // A file declaration without FileInfo is labeled "file footer" instead of by name.
            if (declaration.FileInfo == null)
                return "file footer";

            return string.Format("[file] {0}", declaration.FileInfo.SymbolicName);
        }
    }

    public class UMLHeaderPrinter : IHeaderPrinter
    {
        const string SEPARATOR = ", ";

        public string Print(Declaration declaration)
        {
            if (declaration == null)
                return string.Empty;

            if (declaration is FileDeclaration)
            {
                return GetFileName((FileDeclaration)declaration);
            }

            return string.Format("[{0}] {1}", declaration.Alias, GetUMLHeader(declaration));
        }

        string GetUMLHeader(Declaration declaration)
        {
            // ITypable is tested before Parametrizable, so a declaration that is both prints in
            // the "Identifier : Type" form. Enums and declarations with a null Type print the bare
            // identifier.
            if (declaration is ITypable)
            {
                if (declaration is EnumDeclaration)
                    return declaration.Identifier;

                var type = (declaration as ITypable).Type;

                if (type == null)
                    return declaration.Identifier;

                return string.Format(
                    "{0} : {1}",
                    declaration.Identifier,
                    (declaration as ITypable).Type
                    );
            }

            // Produces "Name (int, string)", adding " : ReturnType" when the declaration exposes a
            // non-null return type.
            if (declaration is Parametrizable)
            {
                List<ParameterDeclaration> parameterDeclarations =
                    (declaration as Parametrizable).Parameters;

                string parameters = string.Format(
                    "{0} ({1})",
                    declaration.Identifier,
                    GetParameters(parameterDeclarations)
                    );

                IReturnableType returnableType = declaration as IReturnableType;

                if (returnableType == null)
                    return parameters;
                
                if (returnableType.ReturnType == null)
                    return parameters;

                return string.Format("{0} : {1}", parameters, returnableType.ReturnType);
            }

            return declaration.Identifier;
        }


        /// <summary>
        /// Appends each parameter's Type followed by ", ", then cuts the final separator, so int
        /// and string give "int, string". A null or empty list yields an empty string, printed as
        /// "Name ()".
        /// </summary>
        string GetParameters(IList<ParameterDeclaration> parameterDeclarations)
        {
            if (parameterDeclarations == null || parameterDeclarations.Count == 0)
                return string.Empty;

            StringBuilder sb = new StringBuilder();

            foreach (var parameterDeclaration in parameterDeclarations)
            {
                sb.Append(parameterDeclaration.Type + SEPARATOR);
            }

            sb.Remove(sb.Length - SEPARATOR.Length, SEPARATOR.Length);

            return sb.ToString();
        }

        string GetFileName(FileDeclaration declaration)
        {
            if (declaration.FileInfo == null)
                return "file footer";

            return string.Format("[file] {0}", declaration.FileInfo.SymbolicName);
        }
    }
}
