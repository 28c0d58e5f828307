/*
 * Models parsed source declarations as a class tree in which each node keeps its raw source text
 * next to its identifier, alias, attributes, comments, line span and offsets. Container kinds
 * split that text into an opening part and a closing part that surround their children.
 * DeclarationRenamer rewrites identifier occurrences inside a declaration's text with regular
 * expressions. It skips occurrences that belong to the leading comments and, when the shared
 * Declaration.BEGIN_SEPARATOR is set, stops at the separator that opens the body.
 * GetTextWithIdentifier renames a clone so the original node is left as it is. The
 * merge-resolution methods round-trip container text through a marker line that must come back
 * intact.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Codice.Tree
{
    /// <summary>
    /// Represents an attribute section as a declaration with its own list of Attribute entries.
    /// Every constructor passes null as the base attribute list, so AttributeDeclarations stays
    /// null on these nodes.
    /// </summary>
    public class AttributeDeclaration : Declaration
    {
        /// <summary>
        /// One attribute name with its argument strings in source order. Arguments may start out
        /// null and is then created on the first AddArgument call.
        /// </summary>
        public class Attribute
        {
            public List<string> Arguments { get; private set; }
            public string Identifier { get; private set; }

            public Attribute(
                string identifier,
                List<string> arguments)
            {
                Identifier = identifier;
                Arguments = arguments;
            }

            /// <summary>
            /// Creates the list on first use, so an attribute built with null arguments can still
            /// be filled in. Duplicates are appended, not merged.
            /// </summary>
            public void AddArgument(string argument)
            {
                if (Arguments == null)
                    Arguments = new List<string>();

                Arguments.Add(argument);
            }

            #region Object

            /// <summary>
            /// Two attributes are equal when their identifiers match ordinally and ListComparer
            /// reports their argument lists equal. A null or non-Attribute argument gives false
            /// before any field is read.
            /// </summary>
            public override bool Equals(object obj)
            {
                Attribute attribute = obj as Attribute;
                if (attribute == null)
                    return false;

                if (!Identifier.Equals(attribute.Identifier))
                    return false;

                return ListComparer<string>.AreEqual(Arguments, attribute.Arguments);
            }

            #endregion Object
        }

        /// <summary>
        /// May be null until the constructor supplies a list or AddAttribute creates one.
        /// </summary>
        public List<Attribute> Attributes { get; set; }

        /// <summary>
        /// Text-only form: identifier, alias, comments and span are null, and the base constructor
        /// turns the null comment lists into empty lists.
        /// </summary>
        public AttributeDeclaration(
            string text) : base(null, null, null, null, null, null, text) { }

        /// <summary>
        /// Keeps the attributes list as given, including null, and leaves both offsets at zero.
        /// </summary>
        public AttributeDeclaration(
            string identifier,
            string alias,
            List<string> leadingComments,
            List<string> trailingComments,
            LocationSpan locationSpan,
            string text,
            List<Attribute> attributes) :
            base(identifier,
                 alias,
                 null,
                 leadingComments,
                 trailingComments,
                 locationSpan,
                 text)
        {
            Attributes = attributes;
        }

        /// <summary>
        /// Same as the previous constructor, but also records the start and end offsets in
        /// Declaration.
        /// </summary>
        public AttributeDeclaration(
            string identifier,
            string alias,
            List<string> leadingComments,
            List<string> trailingComments,
            LocationSpan locationSpan,
            string text,
            List<Attribute> attributes,
            int startOffset,
            int endOffset) :
            base(identifier,
                 alias,
                 null,
                 leadingComments,
                 trailingComments,
                 locationSpan,
                 text,
                 startOffset,
                 endOffset)
        {
            Attributes = attributes;
        }

        /// <summary>
        /// Lazily creates the list, so this works whichever constructor was used; attributes are
        /// appended in call order.
        /// </summary>
        public void AddAttribute(Attribute attribute)
        {
            if (Attributes == null)
                Attributes = new List<Attribute>();

            Attributes.Add(attribute);
        }

        #region Object

        /// <summary>
        /// Compares only the Attributes lists. Identifier, Text and comments play no part, so two
        /// sections with different text but the same parsed attributes are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            AttributeDeclaration attribute = obj as AttributeDeclaration;
            if (attribute == null)
                return false;

            return ListComparer<Attribute>.AreEqual(
                Attributes, attribute.Attributes);
        }

        #endregion Object
    }

    /// <summary>
    /// Rewrites a declaration's identifier inside its Text while leaving alone occurrences that sit
    /// in its leading comments and occurrences past the body separator.
    /// </summary>
    public static class DeclarationRenamer
    {
        /// <summary>
        /// An identifier counts as an occurrence only when one character other than an ASCII
        /// letter, digit or dot stands on each side. So "Foo" matches in " Foo(" but not in "MyFoo"
        /// or " Foo.Bar", and it cannot match at the very start or end of the text.
        /// </summary>
        const string NON_ALPHABETICAL_OR_NUM_OR_DOT_CHAR_PATTERN = "[^a-zA-Z0-9.]";
        /// <summary>
        /// Used as a Regex.Replace count meaning "replace every match".
        /// </summary>
        const int ALL_OCCURRENCES = int.MaxValue;

        /// <summary>
        /// Text must be rewritten before Identifier is updated, because DoRename builds its
        /// patterns from the old Identifier. Swapping the two lines would make it search for the
        /// new name.
        /// </summary>
        public static void Rename(
            Declaration declaration,
            string newIdentifier)
        {
            DoRename(declaration, newIdentifier);
            declaration.Identifier = newIdentifier;
        }

        /// <summary>
        /// Splits Text at the end of the occurrences that belong to the leading comments. It then
        /// works out how many occurrences in the rest precede the body separator and replaces
        /// exactly that many from the left, and finally rejoins the untouched left part with the
        /// rewritten right part.
        /// </summary>
        static void DoRename(
            Declaration declaration,
            string newIdentifier)
        {
            string pattern = GetPattern(declaration.Identifier);
            int beginPos = GetBeginPosition(
                declaration, pattern);

            string leftPartDeclaration = declaration.Text.Substring(0, beginPos);
            string rightPartDeclaration = declaration.Text.Substring(beginPos);

            int numOccurrences = GetNumOccurrences(
                rightPartDeclaration, declaration.Identifier);

            rightPartDeclaration = ReplaceOccurrences(
                rightPartDeclaration, 
                pattern, 
                newIdentifier, 
                numOccurrences);

            declaration.Text = leftPartDeclaration + rightPartDeclaration;
        }

        /// <summary>
        /// Regex.Replace with a count replaces at most numOccurrences matches, scanning from the
        /// start. The count int.MaxValue therefore replaces all matches.
        /// </summary>
        static string ReplaceOccurrences(
            string text, 
            string pattern, 
            string newStr,
            int numOccurrences)
        {
            Regex regex = new Regex(pattern);

            text = regex.Replace(
                text, 
                match => ReplaceStr(match, text, newStr), 
                numOccurrences);

            return text;
        }

        /// <summary>
        /// The match includes one boundary character on each side, so those two characters are kept
        /// and only the middle is swapped. For example, " Foo(" renamed to "Bar" gives " Bar(", and
        /// renamed to "" gives " (".
        /// </summary>
        static string ReplaceStr(
            Match match,
            string text,
            string newStr)
        {
            string matchStr = match.Value;
            return matchStr[0] + newStr + matchStr[matchStr.Length - 1];
        }

        /// <summary>
        /// Leading comments are part of Text, so occurrences of the identifier inside them must not
        /// be renamed. It counts the matches in each comment string, skips that many matches in
        /// Text from its start, and returns the index just after the last skipped one.
        /// </summary>
        static int GetBeginPosition(
            Declaration declaration,
            string pattern)
        {
            List<string> leadingComments = declaration.LeadingComments;
            // With no comments, renaming may start at the first character of Text.
            if (leadingComments == null || leadingComments.Count == 0)
                return 0;

            int numIdentifierOccurrencesInLeadingComments = 0;
            foreach (string leadingComment in leadingComments)
            {
                numIdentifierOccurrencesInLeadingComments += Regex.Matches(
                    leadingComment,
                    pattern).Count;
            }

            // The comments never mention the identifier, so nothing needs skipping.
            if (numIdentifierOccurrencesInLeadingComments == 0)
                return 0;

            // Example: with the comment "// Foo does x" the count is 1. The first match in Text
            // "// Foo does x\nvoid Foo()" is " Foo " at index 2, length 5, so renaming starts at
            // index 7 and only the Foo in "void Foo()" changes.
            Match match = Regex.Match(declaration.Text, pattern);
            while(match.Success)
            {
                --numIdentifierOccurrencesInLeadingComments;
                if (numIdentifierOccurrencesInLeadingComments == 0)
                    break;

                match = match.NextMatch();
            }

            return GetEndPositionMatch(match);
        }

        /// <summary>
        /// Returns the index of the first character after the match.
        /// </summary>
        static int GetEndPositionMatch(
            Match match)
        {
            return match.Index + match.Length;
        }

        /// <summary>
        /// Decides how many occurrences to rename: those up to and including the first one that is
        /// followed by the body separator. Example with separator "{": in " class Foo :
        /// Base&lt;Foo&gt; { Foo() {} }" the first hit is " Foo : Base&lt;Foo&gt; {". That prefix
        /// holds 2 matches (" Foo " and "&lt;Foo&gt;"), so the class name and the generic argument
        /// are renamed and the constructor inside the body is not.
        /// </summary>
        static int GetNumOccurrences(
            string text,
            string identifier)
        {
            // Without a configured separator there is no body boundary to find, so only the first
            // occurrence after the begin position is renamed.
            if (string.IsNullOrEmpty(Declaration.BEGIN_SEPARATOR))
                return 1;

            string pattern = GetPatternWithBeginSeparator(identifier);

            Match match = Regex.Match(text, pattern);
            // No occurrence is followed by the separator, so every occurrence in the right part is
            // renamed.
            if (!match.Success)
                return ALL_OCCURRENCES;

            // Cuts the text at the end of the separator match so that only occurrences before the
            // body are counted.
            text = text.Substring(0, GetEndPositionMatch(match));

            pattern = GetPattern(identifier);
            return Regex.Matches(text, pattern).Count;
        }

        /// <summary>
        /// Wraps the escaped identifier in the boundary class on both sides. Escaping makes
        /// characters such as "+" in "operator+" match literally.
        /// </summary>
        static string GetPattern(string oldIdentifier)
        {
            return string.Format("{0}{1}{2}",
                NON_ALPHABETICAL_OR_NUM_OR_DOT_CHAR_PATTERN,
                Regex.Escape(oldIdentifier ?? string.Empty),
                NON_ALPHABETICAL_OR_NUM_OR_DOT_CHAR_PATTERN);
        }

        /// <summary>
        /// Builds boundary + identifier + either the separator right away or a boundary, any run of
        /// non-separator characters, then the separator. With "{" this gives
        /// "[^a-zA-Z0-9.]Foo(\{|[^a-zA-Z0-9.][^{]*\{)". The separator is placed after a backslash,
        /// so it is read as one literal character.
        /// </summary>
        static string GetPatternWithBeginSeparator(
            string oldIdentifier)
        {
            return string.Format("{0}{1}(\\{4}|{2}{3}*\\{4})",
                NON_ALPHABETICAL_OR_NUM_OR_DOT_CHAR_PATTERN,
                Regex.Escape(oldIdentifier ?? string.Empty),
                NON_ALPHABETICAL_OR_NUM_OR_DOT_CHAR_PATTERN,
                GetAnyCharNotSeparatorPattern(),
                Declaration.BEGIN_SEPARATOR);
        }

        /// <summary>
        /// Character class of everything except the separator's characters, inserted without
        /// escaping.
        /// </summary>
        static string GetAnyCharNotSeparatorPattern()
        {
            return "[^" + Declaration.BEGIN_SEPARATOR + "]";
        }
    }

    /// <summary>
    /// A parameter's type text and name as parsed.
    /// </summary>
    public class ParameterDeclaration
    {
        public string Type { get; private set; }
        public string Name { get; private set; }

        public ParameterDeclaration(string type, string name)
        {
            Type = type;
            Name = name;
        }

        #region Object

        /// <summary>
        /// Equal when both Type and Name match by ordinal string equality. Type is checked first.
        /// </summary>
        public override bool Equals(object obj)
        {
            ParameterDeclaration other = obj as ParameterDeclaration;
            if (other == null)
                return false;

            if (!Type.Equals(other.Type))
                return false;

            return Name.Equals(other.Name);
        }

        #endregion Object
    }

    /// <summary>
    /// One declarator of a field: its name and its initial value text, which may be null.
    /// </summary>
    public class VariableDeclaration
    {
        public string Identifier { get; private set; }
        public string Value { get; private set; }

        public VariableDeclaration(string identifier, string value)
        {
            Identifier = identifier;
            Value = value;
        }

        #region Object

        /// <summary>
        /// Identifier uses instance Equals, while Value uses ==, so two variables without an
        /// initial value compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            VariableDeclaration other = obj as VariableDeclaration;
            if(other == null)
                return false;

            if (!Identifier.Equals(other.Identifier))
                return false;

            return Value == other.Value;
        }

        #endregion Object
    }

    /// <summary>
    /// A container node with no attributes or comments of its own. Leading and trailing comments
    /// become empty lists and the attribute list stays null.
    /// </summary>
    public class ConditionalInclusionDeclaration : ContainerDeclaration
    {
        public ConditionalInclusionDeclaration(
            string identifier, 
            string alias, 
            LocationSpan locationSpan, 
            string text, 
            string endText,
            int startOffset,
            int endOffset) : base(
                identifier, 
                alias,
                null,
                null,
                null,
                locationSpan,
                text,
                endText,
                startOffset,
                endOffset)
        {
        }
    }

    /// <summary>
    /// Text holds the opening part of the construct and EndText the closing part. The children's
    /// text lies between them and belongs to neither.
    /// </summary>
    public class ContainerDeclaration : Declaration
    {
        public string BeginText { get; set; }

        public string EndText { get; set; }

        public ContainerDeclaration(
            string identifier,
            string alias,
            List<AttributeDeclaration> attributes,
            List<string> leadingComments,
            List<string> trailingComments,
            LocationSpan locationSpan,
            string text,
            string endText) :
            base(identifier,
                 alias,
                 attributes,
                 leadingComments,
                 trailingComments,
                 locationSpan,
                 text)
        {
            EndText = endText;
        }

        public ContainerDeclaration(
            string identifier,
            string alias,
            List<AttributeDeclaration> attributes,
            List<string> leadingComments,
            List<string> trailingComments,
            LocationSpan locationSpan,
            string text,
            string endText,
            int startOffset,
            int endOffset) :
            base(identifier,
                 alias,
                 attributes,
                 leadingComments,
                 trailingComments,
                 locationSpan,
                 text,
                 startOffset,
                 endOffset)
        {
            EndText = endText;
        }

        /// <summary>
        /// Joins the opening and closing parts directly, without any child text.
        /// </summary>
        public override string GetText()
        {
            return Text + EndText;
        }

        /// <summary>
        /// Example: Text "class A {\n" and EndText "}\n" give "class A {\n&lt;BODY&gt; (do not
        /// delete this line)\n}\n", with the line ending taken from Environment.NewLine.
        /// </summary>
        public override string GetTextForMergeResolution()
        {
            return Text + GetBodyMark() + EndText;
        }

        /// <summary>
        /// The mark ends with Environment.NewLine, so its exact characters depend on the platform.
        /// SetTextFromMergeResolution needs the identical sequence to find it again.
        /// </summary>
        public static string GetBodyMark()
        {
            return "<BODY> (do not delete this line)" + Environment.NewLine;
        }

        /// <summary>
        /// Splits the edited text at the first body mark: everything before it becomes Text and
        /// everything after it becomes EndText, so the mark itself is dropped. If the mark is
        /// missing, an Exception is thrown and Text and EndText are left unchanged.
        /// </summary>
        public override void SetTextFromMergeResolution(string text)
        {
            string bodyMark = GetBodyMark();

            int indexOfBodyMark = text.IndexOf(bodyMark);
            if (indexOfBodyMark < 0)
                throw new Exception(string.Format(
                    "Could not resolve conflict. " +
                    "The body mark {0} was not found in the result text. " +
                    "Did you delete it?",
                    bodyMark));

            Text = text.Substring(0, indexOfBodyMark);
            EndText = text.Substring(indexOfBodyMark + bodyMark.Length);
        }

        /// <summary>
        /// A type test, so it is also true for FileDeclaration, NamespaceDeclaration,
        /// ConditionalInclusionDeclaration and MultiFileDeclaration.
        /// </summary>
        public static bool IsContainer(
            Declaration declaration)
        {
            return declaration as ContainerDeclaration != null;
        }
    }

    /// <summary>
    /// Start and end positions of a declaration as line and column numbers.
    /// </summary>
    public class LocationSpan
    {
        public int StartLine { get; private set; }
        public int StartColumn { get; private set; }
        public int EndLine { get; private set; }
        public int EndColumn { get; private set; }

        public int Length
        {
            get { return EndLine - StartLine; }
        }

        public LocationSpan(
            int startLine,
            int startColumn,
            int endLine,
            int endColumn)
        {
            StartLine = startLine;
            StartColumn = startColumn;
            EndLine = endLine;
            EndColumn = endColumn;
        }

        /// <summary>
        /// Moves both lines up by count while keeping columns. A negative count moves the span
        /// down.
        /// </summary>
        public void SubstractLine(int count)
        {
            StartLine -= count;
            EndLine -= count;
        }

        /// <summary>
        /// One shared static zero span.
        /// </summary>
        public static LocationSpan Default =
            new LocationSpan(0, 0, 0, 0);
    }

    /// <summary>
    /// Base node: the raw source text of one declaration together with its parsed identity,
    /// comments, location and offsets.
    /// </summary>
    public class Declaration
    {
        /// <summary>
        /// Set from Sequencer.Get() in both constructors and writable afterwards.
        /// </summary>
        public long Id { get; set;  }
        public string Identifier { get; set; }
        public string Alias { get; private set; }
        /// <summary>
        /// The renamer and the comment setters treat the leading comments as part of this text.
        /// </summary>
        public string Text { get; set; }

        public List<AttributeDeclaration> AttributeDeclarations { get; private set; }
        public List<string> LeadingComments { get; private set; }
        public List<string> TrailingComments { get; private set; }

        public int StartOffset { get; set; }
        public int EndOffset { get; set; }
        public string FileName { get; set; }
        public string FileIdentifier { get; set; }
        public LocationSpan LocationSpan { get; private set; }

        /// <summary>
        /// Shared by all declarations and read by DeclarationRenamer to find where a body begins.
        /// It is used as one escaped character in the pattern. When it is null or empty, a rename
        /// changes only one occurrence.
        /// </summary>
        public static string BEGIN_SEPARATOR;
        public static List<string> NOT_ALLOWED_MOVE_ALIASES;
        public static List<string> NOT_ALLOWED_RENAME_ALIASES;
        public static List<List<string>> EQUAL_ALIASES;

        /// <summary>
        /// Null comment lists become empty lists, so comment lists are never null after
        /// construction. Attributes are stored as given and may be null, and offsets stay at zero.
        /// </summary>
        public Declaration(
            string identifier,
            string alias,
            List<AttributeDeclaration> attributes,
            List<string> leadingComments,
            List<string> trailingComments,
            LocationSpan locationSpan,
            string text)
        {
            Id = Sequencer.Get().GeId();

            Identifier = identifier;
            Alias = alias;
            LocationSpan = locationSpan;
            Text = text;

            AttributeDeclarations = attributes;
            LeadingComments = leadingComments ?? new List<string>();
            TrailingComments = trailingComments ?? new List<string>();
        }

        /// <summary>
        /// Same as the previous constructor, but also records the start and end offsets.
        /// </summary>
        public Declaration(
            string identifier,
            string alias,
            List<AttributeDeclaration> attributes,
            List<string> leadingComments,
            List<string> trailingComments,
            LocationSpan locationSpan,
            string text,
            int startOffset,
            int endOffset)
        {
            Id = Sequencer.Get().GeId();

            Identifier = identifier;
            Alias = alias;
            LocationSpan = locationSpan;
            Text = text;

            AttributeDeclarations = attributes;
            LeadingComments = leadingComments ?? new List<string>();
            TrailingComments = trailingComments ?? new List<string>();
            StartOffset = startOffset;
            EndOffset = endOffset;
        }

        /// <summary>
        /// Renames a copy to the empty string, which drops the name but keeps its boundary
        /// characters: " Foo(" becomes " (".
        /// </summary>
        public string GetTextWithoutIdentifier()
        {
            return GetTextWithIdentifier(string.Empty);
        }

        /// <summary>
        /// Returns GetText unchanged when there is no identifier or the name is the same. Otherwise
        /// it renames a clone, so this node's Text and Identifier stay as they are.
        /// </summary>
        public string GetTextWithIdentifier(string newIdentifier)
        {
            if (string.IsNullOrEmpty(Identifier))
                return GetText();

            if (Identifier == newIdentifier)
                return GetText();

            Declaration declarationCopy = DeclarationCloner.Clone(this);
            DeclarationRenamer.Rename(declarationCopy, newIdentifier);
            return declarationCopy.GetText();
        }

        /// <summary>
        /// Container subclasses override this to append their closing text.
        /// </summary>
        public virtual string GetText()
        {
            return Text;
        }

        /// <summary>
        /// Plain declarations have no body to mark, so their text is offered as is.
        /// </summary>
        public virtual string GetTextForMergeResolution()
        {
            return Text;
        }

        public virtual void SetTextFromMergeResolution(string text)
        {
            Text = text;
        }

        /// <summary>
        /// Goes through the renamer so that Text and Identifier change together.
        /// </summary>
        public void SetIdentifier(string identifier)
        {
            DeclarationRenamer.Rename(this, identifier);
        }

        public void SetAlias(string alias)
        {
            Alias = alias;
        }

        /// <summary>
        /// Replaces the attribute list without touching Text.
        /// </summary>
        protected static void SetAttributeDeclarationsTesting(
            Declaration declaration,
            List<AttributeDeclaration> attributeDeclarations)
        {
            declaration.AttributeDeclarations = attributeDeclarations;
        }

        /// <summary>
        /// Joins the current comments, replaces the first match of that string in Text with the
        /// joined new comments, then swaps the list. The old string must be built before the list
        /// is replaced.
        /// </summary>
        protected static void SetLeadingCommentsTesting(
            Declaration declaration,
            List<string> leadingComments)
        {
            string currentLeadingComments = GetText(declaration.LeadingComments);
            ReplaceFirstOccurrenceInText(declaration, currentLeadingComments, GetText(leadingComments));

            declaration.LeadingComments = leadingComments;
        }

        /// <summary>
        /// Inserting at Text.Length appends the joined new comments to the end of Text. Earlier
        /// trailing comment text stays in Text while the list is replaced.
        /// </summary>
        protected static void SetTrailingCommentsTesting(
            Declaration declaration,
            List<string> trailingComments)
        {
            declaration.Text = declaration.Text.Insert(declaration.Text.Length, GetText(trailingComments));
            declaration.TrailingComments = trailingComments;
        }

        /// <summary>
        /// The old string is used as a Regex pattern, and the count 1 limits the replacement to the
        /// first match.
        /// </summary>
        protected static void ReplaceFirstOccurrenceInText(Declaration declaration, string oldStr, string newStr)
        {
            Regex regex = new Regex(oldStr);
            declaration.Text = regex.Replace(declaration.Text, newStr, 1);
        }

        /// <summary>
        /// Each entry is followed by one space: ["public", "static"] gives "public static ", and
        /// null or an empty list gives "".
        /// </summary>
        protected static string GetText(List<string> stringList)
        {
            string result = string.Empty;

            if (stringList == null)
                return result;

            foreach (string str in stringList)
            {
                result += str;
                result += " ";
            }

            return result;
        }
    }

    /// <summary>
    /// A delegate declaration with its return type, modifiers and parameters kept next to its text.
    /// </summary>
    public class DelegateDeclaration :
        Declaration, Parametrizable, IModifiable, IReturnableType
    {
        public string ReturnType { get; private set; }
        public List<string> Modifiers { get; private set; }
        public List<ParameterDeclaration> Parameters { get; private set; }

        public DelegateDeclaration(
            string identifier,
            string alias,
            List<AttributeDeclaration> attributes,
            List<string> leadingComments,
            List<string> trailingComments,
            LocationSpan locationSpan,
            string text,
            string returnType,
            List<string> modifiers,
            List<ParameterDeclaration> parameters) :
            base(identifier,
                 alias,
                 attributes,
                 leadingComments,
                 trailingComments,
                 locationSpan,
                 text)
        {
            ReturnType = returnType;
            Modifiers = modifiers;
            Parameters = parameters;
        }

        public DelegateDeclaration(
            string identifier,
            string alias,
            List<AttributeDeclaration> attributes,
            List<string> leadingComments,
            List<string> trailingComments,
            LocationSpan locationSpan,
            string text,
            string returnType,
            List<string> modifiers,
            List<ParameterDeclaration> parameters,
            int startOffset,
            int endOffset) :
            base(identifier,
                 alias,
                 attributes,
                 leadingComments,
                 trailingComments,
                 locationSpan,
                 text,
                 startOffset,
                 endOffset)
        {
            ReturnType = returnType;
            Modifiers = modifiers;
            Parameters = parameters;
        }

        /// <summary>
        /// Changes only the property. Unlike the MethodDeclaration helper, it leaves Text as it is.
        /// </summary>
        protected static void SetReturnTypeTesting(
            DelegateDeclaration node,
            string returnType)
        {
            node.ReturnType = returnType;
        }

        /// <summary>
        /// Replaces the first match of the joined old modifiers in Text, for example "public " with
        /// "internal ", then stores the new list.
        /// </summary>
        protected static void SetModifiersTesting(
            DelegateDeclaration node,
            List<string> modifiers)
        {
            ReplaceFirstOccurrenceInText(node,
                GetText(node.Modifiers),
                GetText(modifiers));

            node.Modifiers = modifiers;
        }

        /// <summary>
        /// Changes only the property, not Text.
        /// </summary>
        protected static void SetParametersTesting(
            DelegateDeclaration node,
            List<ParameterDeclaration> parameters)
        {
            node.Parameters = parameters;
        }
    }

    /// <summary>
    /// An enum declaration. Body is kept as separate text and can be reassigned, and Type holds the
    /// declared underlying type text.
    /// </summary>
    public class EnumDeclaration :
        Declaration, IBodyDeclaration, IModifiable, ITypable
    {
        public List<string> Modifiers { get; protected set; }
        public string Type { get; protected set; }
        public string Body { get; set; }

        public EnumDeclaration(
            string identifier,
            string alias,
            List<AttributeDeclaration> attributes,
            List<string> leadingComments,
            List<string> trailingComments,
            LocationSpan locationSpan,
            string text,
            string type,
            List<string> modifiers,
            string body) :
            base(identifier,
                 alias,
                 attributes,
                 leadingComments,
                 trailingComments,
                 locationSpan,
                 text)
        {
            Modifiers = modifiers;
            Type = type;
            Body = body;
        }

        public EnumDeclaration(
            string identifier,
            string alias,
            List<AttributeDeclaration> attributes,
            List<string> leadingComments,
            List<string> trailingComments,
            LocationSpan locationSpan,
            string text,
            string type,
            List<string> modifiers,
            string body,
            int startOffset,
            int endOffset) :
            base(identifier,
                 alias,
                 attributes,
                 leadingComments,
                 trailingComments,
                 locationSpan,
                 text,
                 startOffset,
                 endOffset)
        {
            Modifiers = modifiers;
            Type = type;
            Body = body;
        }
    }

    /// <summary>
    /// A declaration kind with no extra state beyond the base fields.
    /// </summary>
    public class ExternDeclaration : Declaration
    {
        public ExternDeclaration(
            string identifier,
            string alias,
            List<AttributeDeclaration> attributes,
            List<string> leadingComments,
            List<string> trailingComments,
            LocationSpan locationSpan,
            string text) :
            base(identifier,
                 alias,
                 attributes,
                 leadingComments,
                 trailingComments,
                 locationSpan,
                 text)
        {
        }

        public ExternDeclaration(
            string identifier,
            string alias,
            List<AttributeDeclaration> attributes,
            List<string> leadingComments,
            List<string> trailingComments,
            LocationSpan locationSpan,
            string text,
            int startOffset,
            int endOffset) :
            base(identifier,
                 alias,
                 attributes,
                 leadingComments,
                 trailingComments,
                 locationSpan,
                 text,
                 startOffset,
                 endOffset)
        {
        }
    }

    /// <summary>
    /// A placeholder node whose identifier, alias and text are all "...", with null attributes and
    /// location.
    /// </summary>
    public class FakeDeclaration : Declaration
    {
        public FakeDeclaration() : base(
            "...",
            "...",
            null,
            null,
            null,
            null,
            "...")
        {
        }
    }

    /// <summary>
    /// A field declaration. Variables holds each declarator with its initial value, next to the
    /// shared type and modifiers.
    /// </summary>
    public class FieldDeclaration : Declaration, IModifiable, ITypable
    {
        public string Type { get; private set; }
        public List<string> Modifiers { get; private set; }
        public List<VariableDeclaration> Variables { get; private set; }

        public FieldDeclaration(
            string identifier,
            string alias,
            List<AttributeDeclaration> attributes,
            List<string> leadingComments,
            List<string> trailingComments,
            LocationSpan locationSpan,
            string text,
            string type,
            List<VariableDeclaration> variables,
            List<string> modifiers) :
            base(identifier,
                 alias,
                 attributes,
                 leadingComments,
                 trailingComments,
                 locationSpan,
                 text)
        {
            Type = type;
            Variables = variables;
            Modifiers = modifiers;
        }

        public FieldDeclaration(
            string identifier,
            string alias,
            List<AttributeDeclaration> attributes,
            List<string> leadingComments,
            List<string> trailingComments,
            LocationSpan locationSpan,
            string text,
            string type,
            List<VariableDeclaration> variables,
            List<string> modifiers,
            int startOffset,
            int endOffset) :
            base(identifier,
                 alias,
                 attributes,
                 leadingComments,
                 trailingComments,
                 locationSpan,
                 text,
                 startOffset,
                 endOffset)
        {
            Type = type;
            Variables = variables;
            Modifiers = modifiers;
        }

        /// <summary>
        /// Swaps the first match of the joined old modifiers in Text for the joined new ones, then
        /// stores the list.
        /// </summary>
        protected static void SetModifiersTesting(
            FieldDeclaration node,
            List<string> modifiers)
        {
            ReplaceFirstOccurrenceInText(node,
                GetText(node.Modifiers),
                GetText(modifiers));

            node.Modifiers = modifiers;
        }

        /// <summary>
        /// Changes only the property; Text keeps the old type.
        /// </summary>
        protected static void SetTypeTesting(
            FieldDeclaration node,
            string type)
        {
            node.Type = type;
        }

        /// <summary>
        /// Changes only the list; Text keeps the old declarators.
        /// </summary>
        protected static void SetVariablesTesting(
            FieldDeclaration node,
            List<VariableDeclaration> variables)
        {
            node.Variables = variables;
        }
    }

    /// <summary>
    /// A message describing a problem found while reading a file.
    /// </summary>
    public class Error
    {
        /// <summary>
        /// One shared instance with a generic message.
        /// </summary>
        public static Error Default = new Error("Syntax error");
        public string Message { get; private set; }

        public Error(string message)
        {
            Message = message;
        }
    }

    /// <summary>
    /// File-level details for a merge input: its path, a display name, its encoding and a
    /// descriptor file path.
    /// </summary>
    public class SemanticMergeFileInfo
    {
        public string FileName
        {
            get
            {
                return mFileName;
            }
            // The first non-empty assignment also fills SymbolicName, unless a name was set
            // earlier. Rooted paths are normalised, so "/src/../a.cs" gives "/a.cs", while
            // relative paths are copied as they are. Later FileName changes leave SymbolicName
            // alone.
            set
            {
                mFileName = value;
                if (string.IsNullOrEmpty(SymbolicName))
                {
                    SymbolicName = Path.IsPathRooted(mFileName) ?
                        Path.GetFullPath(mFileName) : mFileName;
                }
            }
        }
        string mFileName;

        public string SymbolicName { get; set; }

        public Encoding Encoding { get; set; }

        public string DescriptorFile { get; set; }

        public SemanticMergeFileInfo() { }
    }

    /// <summary>
    /// Root container for one source file, holding its language, any read errors and its file
    /// details.
    /// </summary>
    public class FileDeclaration : ContainerDeclaration
    {
        /// <summary>
        /// True when the file is kept as its text instead of being rebuilt from declarations; the
        /// short constructor sets it to false.
        /// </summary>
        public bool IsUnrebuiltFile { get; set; }
        public List<Error> Errors { get; set; }
        public Language FileLanguage { get; private set; }

        public SemanticMergeFileInfo FileInfo { get; set; }

        /// <summary>
        /// Chains to the full constructor with isUnrebuiltFile set to false.
        /// </summary>
        public FileDeclaration(
            Language fileLanguage,
            List<string> leadingComments,
            LocationSpan locationSpan,
            string text,
            string endText,
            List<Error> fileErrors,
            int startOffset,
            int endOffset) : this(
                fileLanguage,
                leadingComments,
                locationSpan, 
                text,
                endText, 
                false,
                fileErrors,
                startOffset,
                endOffset)
        {
        }

        /// <summary>
        /// A file has no identifier, alias, attributes or trailing comments. Because Identifier is
        /// null, GetTextWithIdentifier returns its text without renaming.
        /// </summary>
        public FileDeclaration(
            Language fileLanguage,
            List<string> leadingComments,
            LocationSpan locationSpan,
            string text,
            string endText,
            bool isUnrebuiltFile,
            List<Error> fileErrors,
            int startOffset,
            int endOffset) :
            base(null, 
                null, 
                null, 
                leadingComments, 
                null, 
                locationSpan, 
                text, 
                endText,
                startOffset,
                endOffset)
        {
            FileLanguage = fileLanguage;
            IsUnrebuiltFile = isUnrebuiltFile;
            Errors = fileErrors;
        }

        /// <summary>
        /// A type test, so it also accepts any subclass of FileDeclaration.
        /// </summary>
        public static bool IsFileDeclaration(
            Declaration declaration)
        {
            return declaration as FileDeclaration != null;
        }
    }

    /// <summary>
    /// A container that groups several files. Every field is null, so GetText returns "" because
    /// concatenating two null strings in C# gives an empty string.
    /// </summary>
    public class MultiFileDeclaration : ContainerDeclaration
    {
        public MultiFileDeclaration() : base(
            null,
            null,
            null,
            null,
            null,
            null,
            null,
            null)
        {
        }

        /// <summary>
        /// A type test on the declaration's runtime type.
        /// </summary>
        public static bool IsMultiFileDeclaration(
            Declaration declaration)
        {
            return declaration as MultiFileDeclaration != null;
        }
    }

    /// <summary>
    /// A declaration kind with no extra state, always built with offsets.
    /// </summary>
    public class GlobalDeclaration : Declaration
    {
        public GlobalDeclaration(
            string identifier,
            string alias,
            List<AttributeDeclaration> attributes,
            List<string> leadingComments,
            List<string> trailingComments,
            LocationSpan locationSpan,
            string text,
            int startOffset,
            int endOffset) :
            base(identifier,
                 alias,
                 attributes,
                 leadingComments,
                 trailingComments,
                 locationSpan,
                 text,
                 startOffset,
                 endOffset)
        {
        }
    }

    /// <summary>
    /// Marks a declaration kind with no extra state; it has forms with and without offsets.
    /// </summary>
    public class IncompleteDeclaration : Declaration
    {
        public IncompleteDeclaration(
            string identifier,
            string alias,
            List<AttributeDeclaration> attributes,
            List<string> leadingComments,
            List<string> trailingComments,
            LocationSpan locationSpan,
            string text) :
            base(identifier,
                 alias,
                 attributes,
                 leadingComments,
                 trailingComments,
                 locationSpan,
                 text)
        {
        }

        public IncompleteDeclaration(
            string identifier,
            string alias,
            List<AttributeDeclaration> attributes,
            List<string> leadingComments,
            List<string> trailingComments,
            LocationSpan locationSpan,
            string text,
            int startOffset,
            int endOffset) :
            base(identifier,
                 alias,
                 attributes,
                 leadingComments,
                 trailingComments,
                 locationSpan,
                 text,
                 startOffset,
                 endOffset)
        {
        }
    }

    /// <summary>
    /// Maps Language values to display names and file extensions.
    /// </summary>
    public static class LanguageExtensions
    {
        /// <summary>
        /// Known languages get a fixed label, for example VB gives "VB.net".
        /// </summary>
        public static string GetName(Language language)
        {
            switch (language)
            {
                case Language.CSharp:
                    return "C#";
                case Language.VB:
                    return "VB.net";
                case Language.Java:
                    return "Java";
                case Language.C:
                    return "C";
                case Language.External:
                    return "External";
                case Language.CPlusPlus:
                    return "C++";
                case Language.PHP:
                    return "PHP";

                // Unlisted values fall back to the enum member's name.
                default:
                    return language.ToString();
            }
        }

        /// <summary>
        /// External and any unlisted language get ".txt", because they have no case of their own
        /// here.
        /// </summary>
        public static string GetFileExtension(Language language)
        {
            switch (language)
            {
                case Language.CSharp:
                    return ".cs";
                case Language.VB:
                    return ".vb";
                case Language.Java:
                    return ".java";
                case Language.C:
                    return ".c";
                case Language.CPlusPlus:
                    return ".cpp";
                case Language.PHP:
                    return ".php";
                default:
                    return ".txt";
            }
        }
    }

    /// <summary>
    /// A macro definition whose replacement text is stored apart from the full Text.
    /// </summary>
    public class MacroDeclaration : Declaration
    {
        public string Replacement { get; private set; }

        public MacroDeclaration(
            string identifier,
            string alias,
            List<AttributeDeclaration> attributes,
            List<string> leadingComments,
            List<string> trailingComments,
            LocationSpan locationSpan,
            string text,
            string replacement,
            int startOffset,
            int endOffset) :
            base(identifier,
                 alias,
                 attributes,
                 leadingComments,
                 trailingComments,
                 locationSpan,
                 text,
                 startOffset,
                 endOffset)
        {
            Replacement = replacement;
        }
    }

    /// <summary>
    /// A method declaration. Body is kept as separate text that also appears inside Text, which
    /// SetBodyTesting relies on when it swaps one for the other.
    /// </summary>
    public class MethodDeclaration :
        Declaration, Parametrizable, IBodyDeclaration, IModifiable, IReturnableType
    {
        public string ReturnType { get; private set; }

        public string Initializer { get; private set; }
        public List<string> Modifiers { get; private set; }
        public List<ParameterDeclaration> Parameters { get; private set; }
        public string Body { get; set; }

        public MethodDeclaration(
            string identifier,
            string alias,
            List<AttributeDeclaration> attributes,
            List<string> leadingComments,
            List<string> trailingComments,
            LocationSpan locationSpan,
            string text,
            string returnType,
            List<string> modifiers,
            List<ParameterDeclaration> parameters,
            string initializer,
            string body) :
            base(identifier,
                 alias,
                 attributes,
                 leadingComments,
                 trailingComments,
                 locationSpan,
                 text)
        {
            ReturnType = returnType;
            Modifiers = modifiers;
            Parameters = parameters;
            Initializer = initializer;
            Body = body;
        }

        public MethodDeclaration(
            string identifier,
            string alias,
            List<AttributeDeclaration> attributes,
            List<string> leadingComments,
            List<string> trailingComments,
            LocationSpan locationSpan,
            string text,
            string returnType,
            List<string> modifiers,
            List<ParameterDeclaration> parameters,
            string initializer,
            string body,
            int startOffset,
            int endOffset) :
            base(identifier,
                 alias,
                 attributes,
                 leadingComments,
                 trailingComments,
                 locationSpan,
                 text,
                 startOffset,
                 endOffset)
        {
            ReturnType = returnType;
            Modifiers = modifiers;
            Parameters = parameters;
            Initializer = initializer;
            Body = body;
        }

        /// <summary>
        /// Replaces the first match of the old return type in Text before storing the new one. A
        /// type name that also appears earlier in the text, such as in an attribute, is matched
        /// there first.
        /// </summary>
        protected static void SetReturnTypeTesting(
            MethodDeclaration node,
            string returnType)
        {
            ReplaceFirstOccurrenceInText(node, node.ReturnType, returnType);
            node.ReturnType = returnType;
        }

        /// <summary>
        /// Matches "As &lt;type&gt;" followed by CRLF, the form the return type takes at the end of
        /// a line. Text whose line ends with "\n" alone does not match, so only the property
        /// changes.
        /// </summary>
        protected static void SetReturnTypeTestingVB(
            MethodDeclaration node,
            string returnType)
        {
            ReplaceFirstOccurrenceInText(node, 
                string.Format("As {0}\r\n", node.ReturnType), 
                string.Format("As {0}\r\n", returnType));
            node.ReturnType = returnType;
        }

        /// <summary>
        /// Changes only the property; Text keeps the old initializer.
        /// </summary>
        protected static void SetInitializerTesting(
            MethodDeclaration node,
            string initializer)
        {
            node.Initializer = initializer;
        }

        /// <summary>
        /// Swaps the joined old modifiers ("public static ") in Text for the joined new ones, then
        /// stores the list.
        /// </summary>
        protected static void SetModifiersTesting(
            MethodDeclaration node,
            List<string> modifiers)
        {
            ReplaceFirstOccurrenceInText(node,
                GetText(node.Modifiers),
                GetText(modifiers));

            node.Modifiers = modifiers;
        }

        /// <summary>
        /// string.Replace changes every occurrence of the old body in Text, not just the first. The
        /// old Body must be non-empty, because string.Replace rejects a null or empty old value.
        /// </summary>
        protected static void SetBodyTesting(
            MethodDeclaration node,
            string body)
        {
            node.Text = node.Text.Replace(node.Body, body);
            node.Body = body;
        }
    }

    /// <summary>
    /// A namespace container whose opening and closing parts surround the declarations it contains.
    /// </summary>
    public class NamespaceDeclaration : ContainerDeclaration
    {
        public NamespaceDeclaration(
            string identifier,
            string alias,
            List<AttributeDeclaration> attributes,
            List<string> leadingComments,
            List<string> trailingComments,
            LocationSpan locationSpan,
            string text,
            string endText) :
            base(identifier,
                 alias,
                 attributes,
                 leadingComments,
                 trailingComments,
                 locationSpan,
                 text,
                 endText)
        {
        }

        /// <summary>
        /// Same as the previous constructor, but also records the start and end offsets.
        /// </summary>
        public NamespaceDeclaration(
            string identifier,
            string alias,
            List<AttributeDeclaration> attributes,
            List<string> leadingComments,
            List<string> trailingComments,
            LocationSpan locationSpan,
            string text,
            string endText,
            int startOffset,
            int endOffset) :
            base(identifier,
                 alias,
                 attributes,
                 leadingComments,
                 trailingComments,
                 locationSpan,
                 text,
                 endText,
                 startOffset,
                 endOffset)
        {
        }
    }

    /// <summary>
    /// A declaration kind with no extra state beyond the base fields; it has forms with and without
    /// offsets.
    /// </summary>
    public class OptionDeclaration : Declaration
    {
        public OptionDeclaration(
            string identifier,
            string alias,
            List<AttributeDeclaration> attributes,
            List<string> leadingComments,
            List<string> trailingComments,
            LocationSpan locationSpan,
            string text) :
            base(identifier,
                 alias,
                 attributes,
                 leadingComments,
                 trailingComments,
                 locationSpan,
                 text)
        {
        }

        public OptionDeclaration(
            string identifier,
            string alias,
            List<AttributeDeclaration> attributes,
            List<string> leadingComments,
            List<string> trailingComments,
            LocationSpan locationSpan,
            string text,
            int startOffset,
            int endOffset) :
            base(identifier,
                 alias,
                 attributes,
                 leadingComments,
                 trailingComments,
                 locationSpan,
                 text,
                 startOffset,
                 endOffset)
        {
        }
    }

    /// <summary>
    /// A preprocessor directive with no attributes. Its comment lists become empty, and the span
    /// argument fills LocationSpan.
    /// </summary>
    public class PreprocessorDirectiveDeclaration : Declaration
    {
        public PreprocessorDirectiveDeclaration(
            string identifier,
            string alias,
            string text,
            LocationSpan span,
            int startOffset,
            int endOffset) :
            base(identifier,
                 alias,
                 null,
                 null,
                 null,
                 span,
                 text,
                 startOffset,
                 endOffset)
        {
        }
    }
}
