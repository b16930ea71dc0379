/*
 * Converts script objects returned through ClearScript's V8 engine into .NET values: text spans,
 * line/column points, formatting options and lazily mapped sequences. Position helpers call back
 * into the script-side source file object, and the array helpers feed every element through a
 * caller-supplied mapping.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Microsoft.ClearScript;
using Microsoft.ClearScript.V8;

namespace CysaTor
{
    public static class ParserProxyHelpers
    {
        public static TextSpan GetTextSpan(dynamic sourceFile, dynamic textSpan)
        {
            // The end is start plus length, so start 10 with length 5 gives a span of 10 to 15.
            int startNumber = (int)textSpan.start;

            return new TextSpan(startNumber, startNumber + textSpan.length);
        }

        /// <summary>
        /// The result's X holds the character column and Y holds the line, so callers must not read
        /// it as row-first.
        /// </summary>
        public static Point GetCoordinatesOfPosition(dynamic sourceFile, int position)
        {
            dynamic coordinates = sourceFile.getLineAndCharacterOfPosition(position);

            return new Point(coordinates.character, coordinates.line);
        }

        public static int GetPositionOfLineAndCharacter(dynamic sourceFile,
            Point position)
        {
            // This reverses GetCoordinatesOfPosition by passing Y as the line and X as the
            // character.
            return sourceFile.getPositionOfLineAndCharacter(
                position.Y, position.X);
        }

        public static FormatCodeOptions GetFormatCodeOptions(dynamic option)
        {
            // Arguments are positional, so this order must match the FormatCodeOptions
            // constructor's parameter order.
            return new FormatCodeOptions(
                option.InsertSpaceAfterCommaDelimiter,
                option.InsertSpaceAfterSemicolonInForStatements,
                option.InsertSpaceBeforeAndAfterBinaryOperators,
                option.InsertSpaceAfterKeywordsInControlFlowStatements,
                option.InsertSpaceAfterFunctionKeywordForAnonymousFunctions,
                option.InsertSpaceAfterOpeningAndBeforeClosingNonemptyParenthesis,
                option.InsertSpaceAfterOpeningAndBeforeClosingNonemptyBrackets,
                option.InsertSpaceAfterOpeningAndBeforeClosingTemplateStringBraces,
                option.InsertSpaceAfterOpeningAndBeforeClosingJsxExpressionBraces,
                option.InsertSpaceBeforeFunctionParenthesis,
                option.PlaceOpenBraceOnNewLineForFunctions,
                option.PlaceOpenBraceOnNewLineForControlBlocks,
                option.IndentSize,
                option.TabSize,
                option.NewLineCharacter,
                option.ConvertTabsToSpaces,
                option.IndentStyle);
        }

        public static IEnumerable<T> JsArrayToEnumerable<T>(dynamic array,
            Func<dynamic, T> mapping)
        {
            // A script undefined yields an empty sequence instead of failing on length.
            if (array is Undefined)
                yield break;

            // The loop runs lazily, once per enumeration, and reads the script array's length on
            // every pass.
            for (int i = 0; i < array.length; i++)
            {
                yield return mapping(array[i]);
            }
        }

        public static IEnumerable<JsDocTagInfo> GetJsDocTags(dynamic tags)
        {
            return JsArrayToEnumerable(tags, new Func<dynamic, JsDocTagInfo>(x => new JsDocTagInfo(
                x.name,
                x.text)));
        }

        public static IEnumerable<SymbolDisplayPart> GetSymbolDisplayParts(
            dynamic parts)
        {
            // Each part's raw kind value is wrapped in a SymbolDisplayPartKind.
            return JsArrayToEnumerable(parts, new Func<dynamic, SymbolDisplayPart>(x => new SymbolDisplayPart(
                x.text,
                new SymbolDisplayPartKind(x.kind))));
        }
    }
}
