/*
 * Carries formatting settings as a mutable object: every property has a public setter, so callers
 * can build one and then adjust single options. The short constructor sets only
 * InsertSpaceAfterCommaDelimiter. Every other bool therefore stays false, IndentSize, TabSize and
 * IndentStyle stay 0, and NewLineCharacter stays null. The long constructor copies each argument
 * into the property of the same name, with no range or null checks.
 */
namespace CysaTor
{
    public class FormatCodeOptions
    {
        public FormatCodeOptions(bool insertSpaceAfterCommaDelimiter)
        {
            InsertSpaceAfterCommaDelimiter = insertSpaceAfterCommaDelimiter;
        }

        /// <summary>
        /// All arguments are positional. Twelve bools come first, then indentSize and tabSize,
        /// which are both int, so passing those two in swapped order still compiles and silently
        /// exchanges their values; the same holds for any two of the bool flags.
        /// </summary>
        public FormatCodeOptions(
            bool insertSpaceAfterCommaDelimiter,
            bool insertSpaceAfterSemicolonInForStatements,
            bool insertSpaceBeforeAndAfterBinaryOperators,
            bool insertSpaceAfterKeywordsInControlFlowStatements,
            bool insertSpaceAfterFunctionKeywordForAnonymousFunctions,
            bool insertSpaceAfterOpeningAndBeforeClosingNonemptyParenthesis,
            bool insertSpaceAfterOpeningAndBeforeClosingNonemptyBrackets,
            bool insertSpaceAfterOpeningAndBeforeClosingTemplateStringBraces,
            bool insertSpaceAfterOpeningAndBeforeClosingJsxExpressionBraces,
            bool insertSpaceBeforeFunctionParenthesis,
            bool placeOpenBraceOnNewLineForFunctions,
            bool placeOpenBraceOnNewLineForControlBlocks,
            int indentSize,
            int tabSize,
            string newLineCharacter,
            bool convertTabsToSpaces,
            int indentStyle)
        {
            InsertSpaceAfterCommaDelimiter = insertSpaceAfterCommaDelimiter;
            InsertSpaceAfterSemicolonInForStatements = insertSpaceAfterSemicolonInForStatements;
            InsertSpaceBeforeAndAfterBinaryOperators = insertSpaceBeforeAndAfterBinaryOperators;
            InsertSpaceAfterKeywordsInControlFlowStatements = insertSpaceAfterKeywordsInControlFlowStatements;
            InsertSpaceAfterFunctionKeywordForAnonymousFunctions = insertSpaceAfterFunctionKeywordForAnonymousFunctions;
            InsertSpaceAfterOpeningAndBeforeClosingNonemptyParenthesis = insertSpaceAfterOpeningAndBeforeClosingNonemptyParenthesis;
            InsertSpaceAfterOpeningAndBeforeClosingNonemptyBrackets = insertSpaceAfterOpeningAndBeforeClosingNonemptyBrackets;
            InsertSpaceAfterOpeningAndBeforeClosingTemplateStringBraces = insertSpaceAfterOpeningAndBeforeClosingTemplateStringBraces;
            InsertSpaceAfterOpeningAndBeforeClosingJsxExpressionBraces = insertSpaceAfterOpeningAndBeforeClosingJsxExpressionBraces;
            InsertSpaceBeforeFunctionParenthesis = insertSpaceBeforeFunctionParenthesis;
            PlaceOpenBraceOnNewLineForFunctions = placeOpenBraceOnNewLineForFunctions;
            PlaceOpenBraceOnNewLineForControlBlocks = placeOpenBraceOnNewLineForControlBlocks;
            IndentSize = indentSize;
            TabSize = tabSize;
            NewLineCharacter = newLineCharacter;
            ConvertTabsToSpaces = convertTabsToSpaces;
            IndentStyle = indentStyle;
        }

        public bool InsertSpaceAfterCommaDelimiter { get; set; }

        public bool InsertSpaceAfterSemicolonInForStatements { get; set; }

        public bool InsertSpaceBeforeAndAfterBinaryOperators { get; set; }

        public bool InsertSpaceAfterKeywordsInControlFlowStatements { get; set; }

        public bool InsertSpaceAfterFunctionKeywordForAnonymousFunctions { get; set; }

        public bool InsertSpaceAfterOpeningAndBeforeClosingNonemptyParenthesis { get; set; }

        public bool InsertSpaceAfterOpeningAndBeforeClosingNonemptyBrackets { get; set; }

        public bool InsertSpaceAfterOpeningAndBeforeClosingTemplateStringBraces { get; set; }

        public bool InsertSpaceAfterOpeningAndBeforeClosingJsxExpressionBraces { get; set; }

        public bool InsertSpaceBeforeFunctionParenthesis { get; set; }

        public bool PlaceOpenBraceOnNewLineForFunctions { get; set; }

        public bool PlaceOpenBraceOnNewLineForControlBlocks { get; set; }

        /// <summary>
        /// IndentSize and TabSize accept any int, including zero or negative values, and nothing
        /// here ties one to the other.
        /// </summary>
        public int IndentSize { get; set; }

        public int TabSize { get; set; }

        /// <summary>
        /// Held as a string, so it can carry more than one character, such as a carriage return and
        /// line feed pair; it is null after the short constructor.
        /// </summary>
        public string NewLineCharacter { get; set; }

        public bool ConvertTabsToSpaces { get; set; }

        /// <summary>
        /// Stored as a bare int rather than an enum, so any number is accepted; this class defines
        /// no meaning for its values.
        /// </summary>
        public int IndentStyle { get; set; }
    }
}
