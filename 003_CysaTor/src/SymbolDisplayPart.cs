/*
 * Represents a fragment of symbol text tagged with a kind label, and provides one shared
 * SymbolDisplayPartKind per known label. QuickInfo and the signature help classes filter parts by
 * comparing Kind.Value with literals such as "parameterName", "keyword", "localName" and
 * "functionName". These equal the labels of ParameterName, Keyword, LocalName and FunctionName
 * here, so changing those labels breaks that filtering without a compile error.
 */
namespace CysaTor
{
    public class SymbolDisplayPart
    {
        public SymbolDisplayPart(string text, SymbolDisplayPartKind kind)
        {
            Text = text;
            Kind = kind;
        }

        public string Text { get; }

        public SymbolDisplayPartKind Kind { get; }

        /// <summary>
        /// Produces "kind: text", where the kind half comes from StringWrapper's own ToString; for
        /// a keyword part whose text is number, the text half is "number".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}: {1}", Kind, Text);
        }
    }
    
    public class SymbolDisplayPartKind : StringWrapper
    {
        public SymbolDisplayPartKind(string value) : base(value) { }
    }

    public static class SymbolDisplayPartKinds
    {
        /// <summary>
        /// The labels are camelCase, unlike the space-separated labels in ClassificationTypeNames
        /// and ScriptElementKinds.
        /// </summary>
        public static readonly SymbolDisplayPartKind AliasName = new SymbolDisplayPartKind("aliasName");
        public static readonly SymbolDisplayPartKind ClassName = new SymbolDisplayPartKind("className");
        public static readonly SymbolDisplayPartKind EnumName = new SymbolDisplayPartKind("enumName");
        public static readonly SymbolDisplayPartKind FieldName = new SymbolDisplayPartKind("fieldName");
        public static readonly SymbolDisplayPartKind InterfaceName = new SymbolDisplayPartKind("interfaceName");
        public static readonly SymbolDisplayPartKind Keyword = new SymbolDisplayPartKind("keyword");
        /// <summary>
        /// Parts of these kinds are kept by any filter that passes nearly every part, such as
        /// SignatureHelpItem.GetDisplayParts, so spaces and line breaks then appear in the joined
        /// text.
        /// </summary>
        public static readonly SymbolDisplayPartKind LineBreak = new SymbolDisplayPartKind("lineBreak");
        public static readonly SymbolDisplayPartKind NumericLiteral = new SymbolDisplayPartKind("numericLiteral");
        public static readonly SymbolDisplayPartKind StringLiteral = new SymbolDisplayPartKind("stringLiteral");
        public static readonly SymbolDisplayPartKind LocalName = new SymbolDisplayPartKind("localName");
        public static readonly SymbolDisplayPartKind MethodName = new SymbolDisplayPartKind("methodName");
        public static readonly SymbolDisplayPartKind ModuleName = new SymbolDisplayPartKind("moduleName");
        public static readonly SymbolDisplayPartKind Operator = new SymbolDisplayPartKind("operator");
        public static readonly SymbolDisplayPartKind ParameterName = new SymbolDisplayPartKind("parameterName");
        public static readonly SymbolDisplayPartKind PropertyName = new SymbolDisplayPartKind("propertyName");
        public static readonly SymbolDisplayPartKind Punctuation = new SymbolDisplayPartKind("punctuation");
        public static readonly SymbolDisplayPartKind Space = new SymbolDisplayPartKind("space");
        public static readonly SymbolDisplayPartKind Text = new SymbolDisplayPartKind("text");
        public static readonly SymbolDisplayPartKind TypeParameterName = new SymbolDisplayPartKind("typeParameterName");
        public static readonly SymbolDisplayPartKind EnumMemberName = new SymbolDisplayPartKind("enumMemberName");
        public static readonly SymbolDisplayPartKind FunctionName = new SymbolDisplayPartKind("functionName");
        public static readonly SymbolDisplayPartKind RegularExpressionLiteral = new SymbolDisplayPartKind("regularExpressionLiteral");
    }
}
