using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.ClearScript;
using Microsoft.ClearScript.JavaScript;
using Microsoft.CSharp;
using System.Drawing;

namespace CysaTor
{
    /// <summary>
    /// Provides helper methods for using the find references proxy within TypeScript.
    /// </summary>
    public static class FindReferencesProxy
    {
        /// <summary>
        /// Gets all references to the symbols 
        /// referenced at the specified position. <br/>
        /// Implements the "Find all references" editor feature.
        /// </summary>
        /// <param name="parser">A TypeScript parser object; see ParserProxy.</param>
        /// <param name="fileName">File name where references are to be found.</param>
        /// <param name="position">Caret position for member in source editor.</param>
        public static IEnumerable<ReferenceEntry> GetReferencesAtPosition(dynamic parser, string fileName, System.Drawing.Point position)
        {
            // The source file is looked up once and passed to every entry. GetTextSpan keeps the
            // language service's offsets, so each span counts in the file that its entry names.
            dynamic sourceFile = parser.getSourceFile(fileName);
            // Point.Y is passed as the line and Point.X as the column, so callers must fill the
            // point as (column, line).
            var references = parser.getReferencesAtPosition(fileName, position.Y, position.X);
            return ParserProxyHelpers.JsArrayToEnumerable(references, new Func<dynamic, ReferenceEntry>(x => GetReferenceEntry(x, sourceFile)));
        }
        /// <summary>
        /// Gets all references to the symbol 
        /// referenced at the specified position
        /// in the specified file, in all files of the
        /// parser's program.
        /// </summary>
        /// <param name="parser">A TypeScript parser object; see ParserProxy.</param>
        /// <param name="fileName">File name where references search starts.</param>
        /// <param name="position">Caret position for search in source editor.</param>
        public static IEnumerable<ReferencedSymbol> FindReferences(dynamic parser, string fileName, System.Drawing.Point position)
        {
            dynamic sourceFile = parser.getSourceFile(fileName);
            var references = parser.findReferences(fileName, position.Y, position.X);
            // Each JavaScript result holds a definition and its own references array; both are
            // converted with the same helper so nested entries keep the same shape as top-level
            // ones.
            return ParserProxyHelpers.JsArrayToEnumerable(references, new Func<dynamic, ReferencedSymbol>(x =>
                new ReferencedSymbol(GetReferencedSymbolDefinition(x.definition, sourceFile),
                    ParserProxyHelpers.JsArrayToEnumerable(x.references, new Func<dynamic, ReferenceEntry>(y => GetReferenceEntry(y, sourceFile))))));
        }
        private static ReferenceEntry GetReferenceEntry(dynamic x, dynamic sourceFile)
        {
            // isWriteAccess and isDefinition are cast without an Undefined check, so the language
            // service must always supply them.
            return new ReferenceEntry(
                ParserProxyHelpers.GetTextSpan(sourceFile, x.textSpan),
                x.fileName,
                x.isWriteAccess,
                x.isDefinition,
                (x.isInString is Undefined) ? (bool?)null : (bool)x.isInString
            );
        }
        private static ReferencedSymbolDefinitionInfo GetReferencedSymbolDefinition(dynamic x, dynamic sourceFile)
        {
            return new ReferencedSymbolDefinitionInfo(
               x.fileName,
               ParserProxyHelpers.GetTextSpan(sourceFile, x.textSpan),
               (x.kind is Undefined) ? null : new ScriptElementKind(x.kind),
               x.name,
               (x.containerKind is Undefined) ? null : new ScriptElementKind(x.containerKind),
               x.containerName,
               ParserProxyHelpers.GetSymbolDisplayParts(x.displayParts)
            );
        }
    }
}
