/*
 * Provides one shared ClassifiedTypeName instance per classification category, each wrapping a
 * fixed lowercase label, so code that builds ClassifiedSpan values can pick a category by field
 * instead of typing the string. The labels are plain words separated by spaces, such as "class
 * name" or "jsx self closing tag name", not the camelCase labels used by SymbolDisplayPartKinds.
 * The fields are static readonly, so each instance is created once, when the class is first used,
 * and cannot be replaced.
 */
namespace CysaTor
{
    public static class ClassificationTypeNames
    {
        public static readonly ClassifiedTypeName Comment = new ClassifiedTypeName("comment");
        public static readonly ClassifiedTypeName Identifier = new ClassifiedTypeName("identifier");
        public static readonly ClassifiedTypeName Keyword = new ClassifiedTypeName("keyword");
        /// <summary>
        /// The field is named NumericLiteral but its label is "number", so code that compares
        /// labels must look for "number".
        /// </summary>
        public static readonly ClassifiedTypeName NumericLiteral = new ClassifiedTypeName("number");
        public static readonly ClassifiedTypeName Operator = new ClassifiedTypeName("operator");
        public static readonly ClassifiedTypeName StringLiteral = new ClassifiedTypeName("string");
        public static readonly ClassifiedTypeName WhiteSpace = new ClassifiedTypeName("whitespace");
        public static readonly ClassifiedTypeName Text = new ClassifiedTypeName("text");
        public static readonly ClassifiedTypeName Punctuation = new ClassifiedTypeName("punctuation");
        public static readonly ClassifiedTypeName ClassName = new ClassifiedTypeName("class name");
        public static readonly ClassifiedTypeName EnumName = new ClassifiedTypeName("enum name");
        public static readonly ClassifiedTypeName InterfaceName = new ClassifiedTypeName("interface name");
        public static readonly ClassifiedTypeName ModuleName = new ClassifiedTypeName("module name");
        public static readonly ClassifiedTypeName TypeParameterName = new ClassifiedTypeName("type parameter name");
        public static readonly ClassifiedTypeName TypeAliasName = new ClassifiedTypeName("type alias name");
        public static readonly ClassifiedTypeName ParameterName = new ClassifiedTypeName("parameter name");
        public static readonly ClassifiedTypeName DocCommentTagName = new ClassifiedTypeName("doc comment tag name");
        /// <summary>
        /// The JSX entries label tag names by position: opening, closing and self-closing tags each
        /// get their own label, and attributes, text and attribute string values are labelled
        /// separately below.
        /// </summary>
        public static readonly ClassifiedTypeName JsxOpenTagName = new ClassifiedTypeName("jsx open tag name");
        public static readonly ClassifiedTypeName JsxCloseTagName = new ClassifiedTypeName("jsx close tag name");
        public static readonly ClassifiedTypeName JsxSelfClosingTagName = new ClassifiedTypeName("jsx self closing tag name");
        public static readonly ClassifiedTypeName JsxAttribute = new ClassifiedTypeName("jsx attribute");
        public static readonly ClassifiedTypeName JsxText = new ClassifiedTypeName("jsx text");
        public static readonly ClassifiedTypeName JsxAttributeStringLiteralValue = new ClassifiedTypeName("jsx attribute string literal value");
    }
}
