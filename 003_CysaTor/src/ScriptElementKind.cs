/*
 * Provides one shared ScriptElementKind per element kind, each wrapping a label string. QuickInfo
 * switches on Kind.Value with the literals "var", "local var", "parameter" and "function". These
 * equal the labels of VariableElement, LocalVariableElement, ParameterElement and FunctionElement,
 * so changing those labels here changes which QuickInfo branch runs, with no compile error. Kinds
 * such as "local function" or "method" fall into QuickInfo's default branches.
 */
namespace CysaTor
{
    public static class ScriptElementKinds
    {
        public static readonly ScriptElementKind Unknown = new ScriptElementKind("");
        public static readonly ScriptElementKind Warning = new ScriptElementKind("warning");

        public static readonly ScriptElementKind Keyword = new ScriptElementKind("keyword");

        public static readonly ScriptElementKind ScriptElement = new ScriptElementKind("script");
        public static readonly ScriptElementKind ModuleElement = new ScriptElementKind("module");
        public static readonly ScriptElementKind ClassElement = new ScriptElementKind("class");
        public static readonly ScriptElementKind LocalClassElement = new ScriptElementKind("local class");
        public static readonly ScriptElementKind InterfaceElement = new ScriptElementKind("interface");
        public static readonly ScriptElementKind TypeElement = new ScriptElementKind("type");
        public static readonly ScriptElementKind EnumElement = new ScriptElementKind("enum");
        public static readonly ScriptElementKind EnumMemberElement = new ScriptElementKind("enum member");
        public static readonly ScriptElementKind VariableElement = new ScriptElementKind("var");
        public static readonly ScriptElementKind LocalVariableElement = new ScriptElementKind("local var");
        public static readonly ScriptElementKind FunctionElement = new ScriptElementKind("function");
        public static readonly ScriptElementKind LocalFunctionElement = new ScriptElementKind("local function");
        /// <summary>
        /// The member kinds use labels that differ from their field names: "method", "getter",
        /// "setter", "property" and "constructor".
        /// </summary>
        public static readonly ScriptElementKind MemberFunctionElement = new ScriptElementKind("method");
        public static readonly ScriptElementKind MemberGetAccessorElement = new ScriptElementKind("getter");
        public static readonly ScriptElementKind MemberSetAccessorElement = new ScriptElementKind("setter");
        public static readonly ScriptElementKind MemberVariableElement = new ScriptElementKind("property");
        public static readonly ScriptElementKind ConstructorImplementationElement = new ScriptElementKind("constructor");
        /// <summary>
        /// The signature kinds "call", "index" and "construct" are labels separate from the
        /// function and method kinds above.
        /// </summary>
        public static readonly ScriptElementKind CallSignatureElement = new ScriptElementKind("call");
        public static readonly ScriptElementKind IndexSignatureElement = new ScriptElementKind("index");
        public static readonly ScriptElementKind ConstructSignatureElement = new ScriptElementKind("construct");
        public static readonly ScriptElementKind ParameterElement = new ScriptElementKind("parameter");
        public static readonly ScriptElementKind TypeParameterElement = new ScriptElementKind("type parameter");
        public static readonly ScriptElementKind PrimitiveType = new ScriptElementKind("primitive type");
        public static readonly ScriptElementKind Label = new ScriptElementKind("label");
        public static readonly ScriptElementKind Alias = new ScriptElementKind("alias");
        /// <summary>
        /// The labels "const" and "let" differ from "var" and "local var", so QuickInfo gives these
        /// kinds neither the name prefix nor the type suffix and instead wraps all their parts in
        /// parentheses.
        /// </summary>
        public static readonly ScriptElementKind ConstElement = new ScriptElementKind("const");
        public static readonly ScriptElementKind LetElement = new ScriptElementKind("let");
        public static readonly ScriptElementKind Directory = new ScriptElementKind("directory");
        public static readonly ScriptElementKind ExternalModuleName = new ScriptElementKind("external module name");

        /**
        * <JsxAttribute attribute1 />
        */
        public static readonly ScriptElementKind JsxAttribute = new ScriptElementKind("JSX attribute");
    }

    /// <summary>
    /// Only gives StringWrapper a distinct type. QuickInfo reads the Value string rather than
    /// comparing instances, so a new ScriptElementKind with the same label is handled the same way
    /// there.
    /// </summary>
    public class ScriptElementKind : StringWrapper
    {
        public ScriptElementKind(string value) : base(value) { }
    }
}
