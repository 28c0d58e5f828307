/*
 * Picks the icon to show for a parsed declaration, with one entry point per language family and a
 * private provider behind each. The default provider first sorts the declaration by its runtime
 * type and then narrows it with a case-insensitive match on its Alias text. The C++ and PHP
 * providers rely only on the Alias, compared with exact, case-sensitive string equality. In every
 * provider the checks run in order and the first match wins, and anything left unmatched falls
 * back to Name.Method.
 */
using Codice.CM.SemanticMerge;
using Codice.Tree;
using System;

namespace XDiffGui.Semantic
{
    public static class DotNetIcons
    {
        /// <summary>
        /// Icon kinds shared by all three providers; the C++ provider is the only one that returns
        /// Operator, Assembly and Linkage.
        /// </summary>
        public enum Name
        {
            Class,

            Enum,

            Event,

            Field,

            Include,

            Interface,

            Macro,

            Method,

            Namespace,

            Property,

            Structure,

            Typedef,

            Union,

            Using,

            Operator,

            Assembly,

            Linkage,
        }

        public static Name GetIcon(Declaration declaration)
        {
            return DotNetIconsDefaultProvider.GetIcon(declaration);
        }

        public static Name GetIconForCPlusPlus(Declaration declaration)
        {
            return DotNetIconsCPlusPlusProvider.GetIcon(declaration);
        }

        public static Name GetIconForPHP(Declaration declaration)
        {
            return DotNetIconsPHPProvider.GetIcon(declaration);
        }

        /// <summary>
        /// Provider for every language that is not routed to the C++ or PHP entry points.
        /// </summary>
        static class DotNetIconsDefaultProvider
        {
            /// <summary>
            /// The runtime type is tested before the alias, so a declaration that is a
            /// TypeDeclaration is settled inside that branch even when its alias is "enum". The
            /// EnumDeclaration check further down only sees enums that are not TypeDeclarations.
            /// Three different declaration types all map to Macro.
            /// </summary>
            internal static Name GetIcon(Declaration declaration)
            {
                if (declaration is NamespaceDeclaration)
                    return Name.Namespace;

                // Within a type, "interface" is tested before "struct", "union" and "enum"; any
                // other alias, such as "class", becomes Class.
                if (declaration is TypeDeclaration)
                {
                    if (IsInterface(declaration))
                        return Name.Interface;

                    if (IsStructure(declaration))
                        return Name.Structure;

                    if (IsUnion(declaration))
                        return Name.Union;

                    if (IsEnum(declaration))
                        return Name.Enum;

                    return Name.Class;
                }

                if (declaration is EnumDeclaration)
                    return Name.Enum;

                if (declaration is MethodDeclaration)
                    return Name.Method;

                if(declaration is PropertyDeclaration)
                {
                    if (IsEventProperty(declaration))
                        return Name.Event;

                    // An indexer is only tested after the "event property" alias has been ruled
                    // out.
                    if (IsIndexerProperty(declaration))
                    {
                        // a icon from .Net for C# indexer properties would make more sense, but
                        // since there's no icon that represents it with the current icons we
                        // have, lets see it as a method.
                        return Name.Method;
                    }
                    return Name.Property;
                }
                
                // A using declaration whose alias is "include", in any letter case, gets the
                // Include icon; every other using gets Using.
                if (declaration is UsingDeclaration)
                {
                    if (IsInclude(declaration))
                        return Name.Include;

                    return Name.Using;
                }

                // A field with the alias "event" is shown as Event, the same icon an "event
                // property" gets.
                if (declaration is FieldDeclaration)
                {
                    if (IsEventField(declaration))
                        return Name.Event;

                    return Name.Field;
                }

                if (declaration is ConditionalInclusionDeclaration)
                    return Name.Macro;

                if (declaration is PreprocessorDirectiveDeclaration)
                    return Name.Macro;

                if (declaration is MacroDeclaration)
                    return Name.Macro;

                if (declaration is TypedefDeclaration)
                    return Name.Typedef;

                // No type or alias matched, so the declaration falls back to the method icon.
                return Name.Method;
            }
            /// <summary>
            /// Each Is* helper below returns false when the declaration is not of the expected
            /// type, so it can be called on any declaration without a prior type check.
            /// </summary>
            static bool IsInclude(Declaration declaration)
            {
                UsingDeclaration usingDeclaration = declaration as UsingDeclaration;
                if (usingDeclaration == null)
                    return false;
                // InvariantCultureIgnoreCase makes "Include" and "INCLUDE" match as well.
                return usingDeclaration.Alias.Equals("include", StringComparison.InvariantCultureIgnoreCase);
            }

            static bool IsInterface(Declaration declaration)
            {
                TypeDeclaration typeDeclaration = declaration as TypeDeclaration;
                if (typeDeclaration == null)
                    return false;
                return typeDeclaration.Alias.Equals("interface", StringComparison.InvariantCultureIgnoreCase);
            }

            static bool IsStructure(Declaration declaration)
            {
                TypeDeclaration typeDeclaration = declaration as TypeDeclaration;
                if (typeDeclaration == null)
                    return false;
                return typeDeclaration.Alias.Equals("struct", StringComparison.InvariantCultureIgnoreCase);
            }

            static bool IsUnion(Declaration declaration)
            {
                TypeDeclaration typeDeclaration = declaration as TypeDeclaration;
                if (typeDeclaration == null)
                    return false;
                return typeDeclaration.Alias.Equals("union", StringComparison.InvariantCultureIgnoreCase);
            }

            static bool IsEnum(Declaration declaration)
            {
                TypeDeclaration typeDeclaration = declaration as TypeDeclaration;
                if (typeDeclaration == null)
                    return false;
                return typeDeclaration.Alias.Equals("enum", StringComparison.InvariantCultureIgnoreCase);
            }

            static bool IsEventField(Declaration declaration)
            {
                FieldDeclaration fieldDeclaration = declaration as FieldDeclaration;
                if (fieldDeclaration == null)
                    return false;
                return fieldDeclaration.Alias.Equals("event", StringComparison.InvariantCultureIgnoreCase);
            }

            static bool IsEventProperty(Declaration declaration)
            {
                PropertyDeclaration propertyDeclaration = declaration as PropertyDeclaration;
                if (propertyDeclaration == null)
                    return false;
                // The alias must be the whole two-word text "event property"; "event" alone on a
                // property does not match.
                return propertyDeclaration.Alias.Equals("event property", StringComparison.InvariantCultureIgnoreCase);
            }
            
            static bool IsIndexerProperty(Declaration declaration)
            {
                PropertyDeclaration propertyDeclaration = declaration as PropertyDeclaration;
                if (propertyDeclaration == null)
                    return false;
                return propertyDeclaration.Alias.Equals("indexer property", StringComparison.InvariantCultureIgnoreCase);
            }
        }

     
        static class DotNetIconsCPlusPlusProvider
        {
            /// <summary>
            /// Every comparison here uses ==, so "Class" would not match "class" and would fall
            /// through to the Method fallback. The literal aliases are tested first, then the alias
            /// sets held by CPlusPlusDeclarationAlias, and an alias that appears in more than one
            /// set takes the icon of the earliest set tested.
            /// </summary>
            internal static Name GetIcon(Declaration declaration)
            {
                if ("include" == declaration.Alias)
                    return Name.Include;
                if ("union" == declaration.Alias)
                    return Name.Union;
                if ("struct" == declaration.Alias)
                    return Name.Structure;
                if ("class" == declaration.Alias)
                    return Name.Class;
                if ("namespace" == declaration.Alias)
                    return Name.Namespace;
                if ("typedef" == declaration.Alias)
                    return Name.Typedef;
                if ("enum" == declaration.Alias)
                    return Name.Enum;

                if ("operator" == declaration.Alias)
                    return Name.Operator;
                if ("assembly declaration" == declaration.Alias)
                    return Name.Assembly;
                if ("linkage specification" == declaration.Alias)
                    return Name.Linkage;

                // C++ icons
                if (CPlusPlusDeclarationAlias.UsingAliases.Contains(declaration.Alias))
                    return Name.Using;
                if (CPlusPlusDeclarationAlias.FieldAliases.Contains(declaration.Alias))
                    return Name.Field;
                if (CPlusPlusDeclarationAlias.MethodAliases.Contains(declaration.Alias))
                    return Name.Method;
                if (CPlusPlusDeclarationAlias.MacroAliases.Contains(declaration.Alias))
                    return Name.Macro;

                // Aliases found in none of the checks above are shown as methods.
                return Name.Method;
            }
        }

        static class DotNetIconsPHPProvider
        {
            /// <summary>
            /// Matching is exact and case-sensitive, the same as in the C++ provider. The four
            /// literal aliases are tested before the PHPDeclarationAlias sets, and PHP directives
            /// share the Macro icon.
            /// </summary>
            internal static Name GetIcon(Declaration declaration)
            {
                if ("use" == declaration.Alias)
                    return Name.Using;
                if ("namespace" == declaration.Alias)
                    return Name.Namespace;
                if ("interface" == declaration.Alias)
                    return Name.Interface;
                if ("class" == declaration.Alias)
                    return Name.Class;

                // PHP icons
                if (PHPDeclarationAlias.IncludeAliases.Contains(declaration.Alias))
                    return Name.Include;
                if (PHPDeclarationAlias.FieldAliases.Contains(declaration.Alias))
                    return Name.Field;
                if (PHPDeclarationAlias.MethodAliases.Contains(declaration.Alias))
                    return Name.Method;
                if (PHPDeclarationAlias.DirectiveAliases.Contains(declaration.Alias))
                    return Name.Macro;

                return Name.Method;
            }
        }
    }
}
