/*
 * Turns the signature-help result of a dynamic, script-hosted parser object into a .NET
 * SignatureHelpItems, or null when the script returns undefined. Each script item and its
 * parameters are converted into managed objects through ParserProxyHelpers.
 */
using System.Collections.Generic;
using Microsoft.ClearScript;
using System.Collections;

namespace CysaTor
{
	public static class SignatureHelpItemsProxy
	{
		/// <summary>
		/// Converts each element of the script parameters array, keeping its name and optional
		/// flag.
		/// </summary>
		static IEnumerable<SignatureHelpParameter> GetParameters(dynamic parameters)
		{
			return ParserProxyHelpers.JsArrayToEnumerable(parameters, new System.Func<dynamic, SignatureHelpParameter>(x => new SignatureHelpParameter(
				x.name,
				ParserProxyHelpers.GetSymbolDisplayParts(x.documentation),
				ParserProxyHelpers.GetSymbolDisplayParts(x.displayParts),
				x.isOptional)));
		}

		public static SignatureHelpItems GetSignatureHelpItems(
			dynamic parser,
			string fileName,
			System.Drawing.Point position)
		{
			// The source file is fetched here because GetTextSpan below needs it to resolve
			// applicableSpan.
			dynamic sourceFile = parser.getSourceFile(fileName);

			// Y is passed before X.
			var item = parser.getSignatureHelpItems(fileName, position.Y, position.X);

			// ClearScript reports a script undefined as Undefined.
			if (item is Undefined)
				return null;

			return new SignatureHelpItems(
				ParserProxyHelpers.JsArrayToEnumerable(
					item.items,
					new System.Func<dynamic, SignatureHelpItem>(x => new SignatureHelpItem(
						ParserProxyHelpers.GetSymbolDisplayParts(x.prefixDisplayParts),
						ParserProxyHelpers.GetSymbolDisplayParts(x.suffixDisplayParts),
						ParserProxyHelpers.GetSymbolDisplayParts(x.separatorDisplayParts),
						ParserProxyHelpers.GetSymbolDisplayParts(x.documentation),
						GetParameters(x.parameters),
						ParserProxyHelpers.GetJsDocTags(x.tags),
						x.isVariadic))),
				ParserProxyHelpers.GetTextSpan(sourceFile, item.applicableSpan),
				(int)item.selectedItemIndex,
				(int)item.argumentIndex,
				(int)item.argumentCount);
		}
	}
}
