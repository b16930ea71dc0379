/*
 * Tests for a Parser that wraps a TypeScript language service. xunit makes one ParserFixture for
 * the class, so a single Parser serves every test and is disposed after the last one. Each test
 * first loads text under a file name through Document (ReplaceDocument), then queries the parser
 * by that name. Positions go in as Point(character, line) and come back as offsets into the loaded
 * text. Several tests load the same Code under "code.ts", so the order the tests run in does not
 * change what they see.
 */
using System.Drawing;
using System.Linq;
using Xunit;

namespace CysaTor.Tests
{
    /// <summary>
    /// Created once for all tests in ParserTests and disposed after the last of them, so the
    /// parser's documents persist from test to test.
    /// </summary>
    public class ParserFixture : System.IDisposable
    {
        public readonly Parser Parser = new Parser();

        public void Dispose() => Parser.Dispose();
    }

    // Point is (character, line), both zero-based.
    public class ParserTests : IClassFixture<ParserFixture>
    {
        /// <summary>
        /// The trailing numbers are the zero-based lines that the Points below use. The final
        /// export makes each document that holds Code a module. Without it, its top-level names
        /// would be globals shared with correct.ts and call.ts, which hold the same declarations,
        /// and the empty-diagnostics check would see clashes.
        /// </summary>
        const string Code =
            "/** Adds two numbers. @param a the first */\n" +            // 0
            "function add(a: number, b: number): number {\n" +            // 1
            "    let sum = a + b;\n" +                                   // 2
            "    return sum;\n" +                                        // 3
            "}\n" +                                                      // 4
            "class Shape { area = 1; }\n" +                              // 5
            "let total = add(1, 2);\n" +                                 // 6
            "total = add(total, 3);\n" +                                // 7
            "export {};\n";                                              // 8: a module of its own

        readonly Parser parser;

        public ParserTests(ParserFixture fixture)
        {
            parser = fixture.Parser;
        }

        /// <summary>
        /// Adds or replaces the text under the name and returns the name, so a call can build a
        /// document and pass its name in one expression.
        /// </summary>
        string Document(string name, string text)
        {
            parser.ReplaceDocument(name, text);
            return name;
        }

        [Fact]
        public void SyntaxTreeAndFindNode()
        {
            var file = Document("tree.ts", "let first = 1;\nfunction second(x: number) { return x; }\n");
            var root = parser.GetSyntaxTree(file);
            Assert.Equal(SyntaxKind.SourceFile, root.Kind);

            // Offset 5 is the "i" of "first" ("let " takes 0 to 3), so the innermost node there is
            // that identifier.
            var identifier = root.FindNode(5);
            Assert.Equal(SyntaxKind.Identifier, identifier.Kind);
            Assert.Equal("first", identifier.Text);

            int inBody = parser.GetPositionOfLineAndCharacter(file, new Point(36, 1));
            var function = root.FindNode(inBody, SyntaxKind.FunctionDeclaration);
            Assert.StartsWith("function second", function.Text);
            Assert.Equal("x", root.FindNode(inBody).Text);

            // A hand-built tree with one child: the leaf is found both with no kind and with its
            // own kind.
            var leaf = new Node("a", 0, 1, SyntaxKind.Identifier, null);
            var tree = new Node("a;", 0, 2, SyntaxKind.SourceFile, new[] { leaf });
            Assert.Same(leaf, tree.FindNode(0));
            Assert.Same(leaf, tree.FindNode(0, SyntaxKind.Identifier));
        }

        [Fact]
        public void CompletionsAfterMemberAccess()
        {
            var file = Document("completions.ts", "let obj = { alpha: 1, beta: 'b' };\nobj.");
            var entries = parser.GetCompletionsAtPosition(file, new Point(4, 1)).ToList();
            Assert.Equal(new[] { "alpha", "beta" }, entries.Select(e => e.Name).OrderBy(n => n));
            Assert.All(entries, e => Assert.Equal("property", e.Kind.Value));
        }

        [Fact]
        public void DiagnosticsForSyntaxAndTypeErrors()
        {
            var file = Document("errors.ts", "let n: number = 'text';\nlet m = (1;\n");
            var diagnostics = parser.GetDiagnostics(file).ToList();

            var syntax = Assert.Single(diagnostics, d => d.Message == "')' expected.");
            Assert.Equal(34, syntax.Start);
            Assert.Equal(DiagnosticCategory.Error, syntax.Category);
            var type = Assert.Single(diagnostics, d => d.Message == "Type 'string' is not assignable to type 'number'.");
            Assert.Equal(4, type.Start);
            Assert.Equal(1, type.Length);

            Assert.Empty(parser.GetDiagnostics(Document("correct.ts", Code)));
        }

        [Fact]
        public void OutliningAndClassifications()
        {
            var file = Document("code.ts", Code);
            var spans = parser.GetOutliningSpans(file).ToList();
            Assert.Contains(spans, s => s.Span.Start == 0 && s.Span.End == Code.IndexOf("*/") + 2);
            Assert.Contains(spans, s => s.Span.End == Code.IndexOf("}\nclass") + 1);

            var classifications = parser.GetClassifications(file).ToList();
            Assert.Contains(classifications, c => c.ClassificationType.Value == ClassificationTypeNames.Keyword.Value && c.Span.Start == Code.IndexOf("function"));
            Assert.Contains(classifications, c => c.ClassificationType.Value == ClassificationTypeNames.ClassName.Value && c.Span.Start == Code.IndexOf("Shape"));
            Assert.Contains(classifications, c => c.ClassificationType.Value == ClassificationTypeNames.Comment.Value && c.Span.Start == 0);
        }

        [Fact]
        public void DefinitionAndReferences()
        {
            var file = Document("code.ts", Code);
            var definition = Assert.Single(parser.GetDefinitionAtPosition(file, new Point(12, 6)));
            Assert.Equal("add", definition.Name);
            Assert.Equal("function", definition.Kind.Value);
            Assert.Equal(Code.IndexOf("add("), definition.TextSpan.Start);

            var references = parser.GetReferencesAtPosition(file, new Point(5, 6)).ToList();
            Assert.Equal(3, references.Count);
            Assert.Single(references, r => r.IsDefinition);
            Assert.Equal(2, references.Count(r => r.IsWriteAccess));

            // FindReferences groups the same references under one symbol, whose definition name is
            // the display text of the declaration.
            var symbol = Assert.Single(parser.FindReferences(file, new Point(5, 6)));
            Assert.Equal("let total: number", symbol.Definition.Name);
            Assert.Contains(symbol.Definition.DisplayParts, p => p.Text == "total");
            Assert.Equal(references.Select(r => r.TextSpan.Start), symbol.References.Select(r => r.TextSpan.Start));
        }

        [Fact]
        public void SignatureHelpInsideACall()
        {
            var file = Document("call.ts", Code + "add(1, ");
            var help = parser.GetSignatureHelpItems(file, new Point(7, 9));
            Assert.Equal(1, help.ArgumentIndex);
            Assert.Equal(2, help.ArgumentCount);
            var item = Assert.Single(help.Items);
            Assert.Equal(new[] { "a", "b" }, item.Parameters.Select(p => p.Name));
            Assert.Contains(item.Tags, t => t.Name == "param" && t.Text.StartsWith("a"));

            Assert.Null(parser.GetSignatureHelpItems(file, new Point(0, 2)));
        }

        [Fact]
        public void QuickInfoOfAFunction()
        {
            var file = Document("code.ts", Code);
            var info = parser.GetQuickInfoAtPosition(file, new Point(12, 6));
            Assert.Equal("function", info.Kind.Value);
            Assert.Equal("add(a: number, b: number): number", info.ToDisplayString());
            // The description is the doc comment's text before its tag, and the @param tag's text
            // keeps the parameter name.
            Assert.Equal("Adds two numbers.", info.GetDescription());
            var tag = Assert.Single(info.Tags);
            Assert.Equal("param", tag.Name);
            Assert.Equal("a the first", tag.Text);

            Assert.Null(parser.GetQuickInfoAtPosition(file, new Point(0, 4)));
        }

        [Fact]
        public void IndentationAndDocCommentTemplate()
        {
            var file = Document("block.ts", "function f(a: number) {\n\n}\n");
            Assert.Equal(4, parser.GetIndentationAtPosition(file, new Point(0, 1)));
            var options = parser.GetDefaultFormatCodeOptions();
            options.IndentSize = 2;
            Assert.Equal(2, parser.GetIndentationAtPosition(file, new Point(0, 1), options));

            var template = parser.GetDocCommentTemplateAtPosition(file, new Point(0, 0));
            Assert.Equal("/**\n * \n * @param a\n */\n", template.NewText.Replace("\r", ""));
            Assert.Equal(7, template.CaretOffset);
            Assert.Null(parser.GetDocCommentTemplateAtPosition(file, new Point(0, 1)));
        }

        [Fact]
        public void FormattingEdits()
        {
            const string text = "let a=1;\nif(a){\nlet b=[1,2];\n}\n";
            var file = Document("format.ts", text);

            Assert.Equal("let a = 1;\nif (a) {\n    let b = [1, 2];\n}\n", Apply(text, parser.GetFormattingEditsForDocument(file)));

            var options = parser.GetDefaultFormatCodeOptions();
            options.InsertSpaceAfterCommaDelimiter = false;
            options.IndentSize = 2;
            Assert.Equal("let a = 1;\nif (a) {\n  let b = [1,2];\n}\n", Apply(text, parser.GetFormattingEditsForDocument(file, options)));

            // Offsets 0 to 8 cover only "let a=1;", so only that statement is rewritten. With the
            // explicit options below, even that statement stays as it is.
            Assert.Equal("let a = 1;\nif(a){\nlet b=[1,2];\n}\n", Apply(text, parser.GetFormattingEditsForRange(file, 0, 8)));
            Assert.Equal("let a=1;\nif(a){\nlet b=[1,2];\n}\n", Apply(text, parser.GetFormattingEditsForRange(file, 0, 8, new FormatCodeOptions(true, true, false, true, false, false, false, false, false, false, false, false, 4, 4, "\n", true, 2))));

            Assert.Equal("let a = 1;\nif(a){\nlet b=[1,2];\n}\n", Apply(text, parser.GetFormattingEditsAfterKeystroke(file, new Point(8, 0), ";")));
        }

        /// <summary>
        /// Applies the edits from the last start to the first, so each splice leaves the offsets of
        /// the edits still to come valid.
        /// </summary>
        static string Apply(string text, System.Collections.Generic.IEnumerable<TextChange> changes)
        {
            foreach (var change in changes.OrderByDescending(c => c.Span.Start))
                text = text.Substring(0, change.Span.Start) + change.NewText + text.Substring(change.Span.End);
            return text;
        }

        [Fact]
        public void DefaultFormatOptions()
        {
            var options = parser.GetDefaultFormatCodeOptions();
            Assert.Equal(4, options.IndentSize);
            Assert.Equal(4, options.TabSize);
            Assert.True(options.InsertSpaceAfterCommaDelimiter);
            Assert.True(options.ConvertTabsToSpaces);
            Assert.False(options.PlaceOpenBraceOnNewLineForFunctions);
            Assert.Equal("\n", options.NewLineCharacter);
        }

        [Fact]
        public void PositionOfLineAndCharacter()
        {
            var file = Document("code.ts", Code);
            Assert.Equal(Code.IndexOf("let sum") + 4, parser.GetPositionOfLineAndCharacter(file, new Point(8, 2)));
        }
    }
}
