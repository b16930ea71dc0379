using System.Collections.Generic;
using Microsoft.ClearScript;
using System.Collections;

namespace CysaTor
{
	public static class SignatureHelpItemsProxy
	{
		static IEnumerable<SignatureHelpParameter> GetParameters(dynamic parameters)
		{
			// Each parameter is cast to dynamic so its script properties are read by name.
			return ParserProxyHelpers.JsArrayToEnumerable(parameters, (System.Func<object, SignatureHelpParameter>)(x => new SignatureHelpParameter(
				((dynamic)x).name,
				ParserProxyHelpers.GetSymbolDisplayParts(((dynamic)x).documentation),
				ParserProxyHelpers.GetSymbolDisplayParts(((dynamic)x).displayParts),
				((dynamic)x).isOptional)));
		}

		public static SignatureHelpItems GetSignatureHelpItems(
			dynamic parser,
			string fileName,
			System.Drawing.Point position)
		{
			// The source file is fetched so the applicable span's offsets can be turned into a
			// text span.
			dynamic sourceFile = parser.getSourceFile(fileName);

			// Arguments go as line then column, from Y then X, so the point's Y must hold the line
			// and X the column.
			var item = parser.getSignatureHelpItems(fileName, position.Y, position.X);

			// When the service has no signature help at the caret it returns undefined, and
			// callers get null instead of an empty result.
			if (item is Undefined)
				return null;

			return new SignatureHelpItems(
				ParserProxyHelpers.JsArrayToEnumerable(
					item.items,
					(System.Func<object, SignatureHelpItem>)(x => new SignatureHelpItem(
						ParserProxyHelpers.GetSymbolDisplayParts(((dynamic)x).prefixDisplayParts),
						ParserProxyHelpers.GetSymbolDisplayParts(((dynamic)x).suffixDisplayParts),
						ParserProxyHelpers.GetSymbolDisplayParts(((dynamic)x).separatorDisplayParts),
						ParserProxyHelpers.GetSymbolDisplayParts(((dynamic)x).documentation),
						GetParameters(((dynamic)x).parameters),
						ParserProxyHelpers.GetJsDocTags(((dynamic)x).tags),
						((dynamic)x).isVariadic))),
				ParserProxyHelpers.GetTextSpan(sourceFile, item.applicableSpan),
				(int)item.selectedItemIndex,
				(int)item.argumentIndex,
				(int)item.argumentCount);
		}
	}
}
