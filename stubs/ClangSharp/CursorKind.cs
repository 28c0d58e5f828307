// Stand-in for the vendor's ClangSharp API (CursorKind), the libclang cursor kinds by their CXCursorKind values.
using ClangSharp.Interop;

namespace ClangSharp
{
    public enum CursorKind
    {
        UnknownDeclaration = -1,
        StructDecl = CXCursorKind.CXCursor_StructDecl,
        UnionDecl = CXCursorKind.CXCursor_UnionDecl,
        ClassDecl = CXCursorKind.CXCursor_ClassDecl,
        EnumDecl = CXCursorKind.CXCursor_EnumDecl,
        FieldDecl = CXCursorKind.CXCursor_FieldDecl,
        EnumConstantDecl = CXCursorKind.CXCursor_EnumConstantDecl,
        FunctionDecl = CXCursorKind.CXCursor_FunctionDecl,
        VarDecl = CXCursorKind.CXCursor_VarDecl,
        ParmDecl = CXCursorKind.CXCursor_ParmDecl,
        TypedefDecl = CXCursorKind.CXCursor_TypedefDecl,
        CxxMethod = CXCursorKind.CXCursor_CXXMethod,
        Namespace = CXCursorKind.CXCursor_Namespace,
        Constructor = CXCursorKind.CXCursor_Constructor,
        Destructor = CXCursorKind.CXCursor_Destructor,
        ConversionFunction = CXCursorKind.CXCursor_ConversionFunction,
        FunctionTemplate = CXCursorKind.CXCursor_FunctionTemplate,
        ClassTemplate = CXCursorKind.CXCursor_ClassTemplate,
        UsingDirective = CXCursorKind.CXCursor_UsingDirective,
        CxxAccessSpecifier = CXCursorKind.CXCursor_CXXAccessSpecifier,
        TranslationUnit = CXCursorKind.CXCursor_TranslationUnit,
        PreprocessingDirective = CXCursorKind.CXCursor_PreprocessingDirective,
        MacroDefinition = CXCursorKind.CXCursor_MacroDefinition,
        MacroExpansion = CXCursorKind.CXCursor_MacroExpansion,
        InclusionDirective = CXCursorKind.CXCursor_InclusionDirective
    }
}
