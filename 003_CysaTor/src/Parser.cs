/*
 * Hosts a JavaScript TypeScript-style language service in a ClearScript V8 engine and exposes its
 * queries as C# methods that return typed results. The constructor runs the embedded bundle and
 * then creates one script-side parser through the bundle's global, handing it a ParserSite so the
 * script can reach the file system. Each public method forwards to that dynamic parser, passing
 * Point.Y as the line and Point.X as the character, and converts the JS arrays and objects it
 * returns through ParserProxyHelpers. ReplaceDocument stores text under a file name that later
 * queries look up, and Dispose tears down the engine that every query depends on.
 */
using Microsoft.ClearScript.V8;
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;

namespace CysaTor
{
    public class Parser : IDisposable
    {
        /// <summary>
        /// Script object reached through dynamic binding, so a wrong member name or argument count
        /// fails only when that call runs, not at compile time.
        /// </summary>
        private readonly dynamic parser;
        /// <summary>
        /// Owns the script runtime that parser lives in; once it is disposed, calls through parser
        /// can no longer be served.
        /// </summary>
        private readonly Microsoft.ClearScript.V8.V8ScriptEngine engine;

        public Parser()
        {
            engine = new V8ScriptEngine();
            // The bundle must run before "veldevikTsParser" is read from engine.Script, since that
            // global only exists once the script has executed.
            engine.Execute("ParserBundle.js", false, CysaTor.Properties.Resources.ParserBundle);
            // The ParserSite instance is passed into the script, which calls back into its methods
            // by their exact lower-case names.
            parser = engine.Script.veldevikTsParser.createParser(new ParserSite());
        }

        public void Dispose()
        {
            engine.Dispose();
        }

        public void ReplaceDocument(string fileName, string text)
        {
            parser.replaceDocument(fileName, text);
        }

        public Node GetSyntaxTree(string fileName)
        {
            var sourceFile = parser.getSourceFile(fileName);
            // The source file is both the root node to convert and the context that the script's
            // node methods need for text and positions.
            return GetSyntaxTreeNodeRecursive(sourceFile, sourceFile);
        }

        public IEnumerable<CompletionEntry> GetCompletionsAtPosition(string fileName, Point position)
        {
            var entries = parser.getCompletionsAtPosition(fileName, position.Y, position.X);
            // A script undefined result is returned as null rather than an empty sequence, so
            // callers must check for null here.
            if (entries is Microsoft.ClearScript.Undefined)
                return null;

            return ParserProxyHelpers.JsArrayToEnumerable(entries.entries, new Func<dynamic, CompletionEntry>(x => new CompletionEntry(x.name, x.kind)));
        }

        public IEnumerable<Diagnostics> GetDiagnostics(string fileName)
        {
            var items = parser.getDiagnostics(fileName);
            return ParserProxyHelpers.JsArrayToEnumerable(items, new Func<dynamic, Diagnostics>(x =>
                new Diagnostics(
                    x.messageText, x.start, x.length, (DiagnosticCategory)(int)x.category)));
        }

        public IEnumerable<OutliningSpan> GetOutliningSpans(string fileName)
        {
            // The source file is fetched first so that every returned span can be converted
            // through GetTextSpan against it.
            var sourceFile = parser.getSourceFile(fileName);
            var items = parser.getOutliningSpans(fileName);
            return ParserProxyHelpers.JsArrayToEnumerable(items, new Func<dynamic, OutliningSpan>(x => 
                new OutliningSpan(x.bannerText, ParserProxyHelpers.GetTextSpan(sourceFile, x.textSpan))));
        }

        public IEnumerable<ClassifiedSpan> GetClassifications(string fileName)
        {
            var sourceFile = parser.getSourceFile(fileName);
            var entries = parser.getClassifications(fileName);
            return ParserProxyHelpers.JsArrayToEnumerable(entries, new Func<dynamic, ClassifiedSpan>(x =>
                new ClassifiedSpan(new ClassifiedTypeName(x.classificationType),
                    ParserProxyHelpers.GetTextSpan(sourceFile, x.textSpan))));
        }

        public IEnumerable<DefinitionInfo> GetDefinitionAtPosition(string fileName, Point position)
        {
            var sourceFile = parser.getSourceFile(fileName);
            var items = parser.getDefinitionAtPosition(fileName, position.Y, position.X);

            return ParserProxyHelpers.JsArrayToEnumerable(items, new Func<dynamic, DefinitionInfo>(x =>
                new DefinitionInfo(
                    x.fileName,
                    ParserProxyHelpers.GetTextSpan(sourceFile, x.textSpan),
                    x.kind is Microsoft.ClearScript.Undefined ? null : new ScriptElementKind(x.kind),
                    x.name,
                    x.containerKind is Microsoft.ClearScript.Undefined ? null : new ScriptElementKind(x.containerKind),
                    x.containerName)));
        }

        public IEnumerable<ReferenceEntry> GetReferencesAtPosition(string fileName, Point position)
        {
            // Reference lookups are built by a separate proxy that receives the raw dynamic parser
            // rather than this wrapper.
            return FindReferencesProxy.GetReferencesAtPosition(parser, fileName, position);
        }

        public IEnumerable<ReferencedSymbol> FindReferences(string fileName, Point position)
        {
            return FindReferencesProxy.FindReferences(parser, fileName, position);
        }

        public SignatureHelpItems GetSignatureHelpItems(string fileName, Point position)
        {
            return SignatureHelpItemsProxy.GetSignatureHelpItems(parser, fileName, position);
        }

        public QuickInfo GetQuickInfoAtPosition(string fileName, Point position)
        {            
            var sourceFile = parser.getSourceFile(fileName);
            var result = parser.getQuickInfoAtPosition(fileName, position.Y, position.X);
            if (result is Microsoft.ClearScript.Undefined)
                return null;

            return new QuickInfo(
                new ScriptElementKind(result.kind),
                result.kindModifiers,
                ParserProxyHelpers.GetTextSpan(sourceFile, result.textSpan),
                ParserProxyHelpers.GetSymbolDisplayParts(result.displayParts),
                ParserProxyHelpers.GetSymbolDisplayParts(result.documentation),
                ParserProxyHelpers.GetJsDocTags(result.tags));
        }

        public int GetIndentationAtPosition(string fileName, Point position)
        {
            // The dynamic result is cast to int at run time, which throws if the script returns
            // something that cannot convert.
            return (int)parser.getIndentationAtPosition(fileName, position.Y, position.X);
        }

        public int GetIndentationAtPosition(string fileName, Point position, FormatCodeOptions options)
        {
            return (int)parser.getIndentationAtPosition(fileName, position.Y, position.X, options);
        }

        public TextInsertion GetDocCommentTemplateAtPosition(string fileName, Point position)
        {
            var info = parser.getDocCommentTemplateAtPosition(fileName, position.Y, position.X);
            if (info is Microsoft.ClearScript.Undefined)
                return null;

            return new TextInsertion(info.newText, info.caretOffset);
        }

        /// <summary>
        /// All formatting requests go through GetFormattingEditsImplementation, which converts each
        /// edit span against the source file.
        /// </summary>
        public IEnumerable<TextChange> GetFormattingEditsForDocument(string fileName)
        {
            return GetFormattingEditsImplementation(fileName, () => parser.getFormattingEditsForDocument(fileName));
        }

        public IEnumerable<TextChange> GetFormattingEditsForDocument(string fileName, FormatCodeOptions options)
        {
            return GetFormattingEditsImplementation(fileName, () => parser.getFormattingEditsForDocumentWithOptions(fileName, options));
        }

        /// <summary>
        /// Reads the script's default options and copies them into a FormatCodeOptions that can be
        /// changed and passed back to the option overloads.
        /// </summary>
        public FormatCodeOptions GetDefaultFormatCodeOptions()
        {
            var opts = parser.getDefaultFormatCodeOptions();
            return ParserProxyHelpers.GetFormatCodeOptions(opts);
        }

        public IEnumerable<TextChange> GetFormattingEditsForRange(string fileName, int start, int end)
        {
            return GetFormattingEditsImplementation(fileName, () => parser.getFormattingEditsForRange(fileName, start, end));
        }

        public IEnumerable<TextChange> GetFormattingEditsForRange(string fileName, int start, int end, FormatCodeOptions options)
        {
            return GetFormattingEditsImplementation(fileName, () => parser.getFormattingEditsForRangeWithOptions(fileName, start, end, options));
        }

        public int GetPositionOfLineAndCharacter(string fileName, Point position)
        {
            var sourceFile = parser.getSourceFile(fileName);
            // Converts a line/character Point into a single offset using the script's source file
            // for that name.
            return ParserProxyHelpers.GetPositionOfLineAndCharacter(sourceFile, position);    
        }

        public IEnumerable<TextChange> GetFormattingEditsAfterKeystroke(string fileName, Point position, string key)
        {
            return GetFormattingEditsImplementation(fileName, () => parser.getFormattingEditsAfterKeystroke(fileName, position.Y, position.X, key));
        }

        /// <summary>
        /// The lambda runs after getSourceFile, so the source file used for span conversion is
        /// fetched before the edits are computed; assigning the result to dynamic lets
        /// JsArrayToEnumerable work on the raw JS array.
        /// </summary>
        public IEnumerable<TextChange> GetFormattingEditsImplementation(string fileName, Func<object> action)
        {
            var sourceFile = parser.getSourceFile(fileName);
            dynamic editsJs = action.Invoke();
            return ParserProxyHelpers.JsArrayToEnumerable(editsJs, new Func<dynamic, TextChange>(x =>
                new TextChange(ParserProxyHelpers.GetTextSpan(sourceFile, x.span), x.newText)));
        }
        
        /// <summary>
        /// Recurses once per level of the script tree, converting each child through the same
        /// method with the same source file, so deep trees give deep C# call stacks.
        /// </summary>
        private static Node GetSyntaxTreeNodeRecursive(dynamic node, dynamic sourceFile)
        {
            var children = ParserProxyHelpers.JsArrayToEnumerable(node.getChildren(sourceFile), new Func<dynamic, Node>(x => GetSyntaxTreeNodeRecursive(x, sourceFile)));
            // getStart receives the source file plus null as its second argument, while getEnd
            // takes no arguments.
            return new Node((string)node.getText(sourceFile), node.getStart(sourceFile, null),
                node.getEnd(), (SyntaxKind)(int)node.kind, children);
        }

        /// <summary>
        /// Host object exposed to the script; its member names are lower-case because the script
        /// calls them by those names.
        /// </summary>
        public class ParserSite
        {
            public bool fileExists(string fileName)
            {
                return File.Exists(fileName);
            }

            public string readAllTextFromFile(string fileName)
            {
                return File.ReadAllText(fileName);
            }

            public string[] readDirectory(string path, string[] extensions, string[] exclude, string[] include, int? depth)
            {
                // Only the case where extensions and exclude are both null and depth is null is
                // supported, and include is ignored; any other combination throws. For example
                // readDirectory("src", null, null, new[] { "*.ts" }, null) returns every file
                // directly in src, unfiltered and without subfolders.
                if (!(extensions == null && exclude == null) || depth != null) throw new NotImplementedException();
                return Directory.GetFiles(path);
            }
        }
    }
}
