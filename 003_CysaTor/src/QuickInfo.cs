/*
 * Holds hover information for one symbol and turns its display parts into a short string.
 * ToDisplayString builds the text in three steps: GetPrefixParts supplies the name, GetParamParts
 * the parenthesised parameter list and GetSuffixParts a trailing type keyword. Each of these
 * chooses its parts by comparing Kind.Value with the literals "var", "local var", "parameter" and
 * "function". The constructor copies every sequence to an array, so passing null for any of them
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CysaTor
{
    public class QuickInfo
    {
        public QuickInfo(ScriptElementKind kind, string kindModifiers, TextSpan textSpan, IEnumerable<SymbolDisplayPart> displayParts, IEnumerable<SymbolDisplayPart> documentation, IEnumerable<JsDocTagInfo> tags)
        {
            Kind = kind;
            KindModifiers = kindModifiers;
            TextSpan = textSpan;
            DisplayParts = displayParts.ToArray();
            Documentation = documentation.ToArray();
            Tags = tags.ToArray();
        }

        public ScriptElementKind Kind { get; }

        public string KindModifiers { get; }

        public TextSpan TextSpan { get; }

        public IReadOnlyCollection<SymbolDisplayPart> DisplayParts { get; }

        public IReadOnlyCollection<SymbolDisplayPart> Documentation { get; }

        public IReadOnlyCollection<JsDocTagInfo> Tags { get; }

        IEnumerable<SymbolDisplayPart> GetParamParts()
        {
            // Variables and parameters get no parameter list. For a function, parts before the
            // first parameterName are skipped, and a trailing keyword (the return type, which
            // GetSuffixParts adds later) is dropped. Any other kind returns every display part.
            switch (Kind.Value)
            {
                case "var":
                case "local var":
                case "parameter":
                    return null;

                case "function":
                    var paramParts = DisplayParts.SkipWhile(p => p.Kind.Value != "parameterName");
                    if(paramParts.Count() > 0 && paramParts.Last().Kind.Value == "keyword")
                        paramParts = paramParts.Take(paramParts.Count() - 1);
                    return paramParts.Where(p => p.Kind.Value == "parameterName" || p.Kind.Value == "keyword");
            }
            return DisplayParts;
        }
        IEnumerable<SymbolDisplayPart> GetPrefixParts()
        {
            switch (Kind.Value)
            {
                case "var":
                case "local var":
                    return DisplayParts.Where(p => p.Kind.Value == "localName");

                case "parameter":
                    return DisplayParts.Where(p => p.Kind.Value == "parameterName");

                case "function":
                    return DisplayParts.Where(p => p.Kind.Value == "functionName");
            }
            return null;
        }

        /// <summary>
        /// For the four handled kinds, returns at most one part: the last keyword in DisplayParts,
        /// or an empty list if there is none. Any other kind returns null, so ToDisplayString adds
        /// nothing.
        /// </summary>
        IEnumerable<SymbolDisplayPart> GetSuffixParts()
        {
            IList<SymbolDisplayPart> suffixParts = new List<SymbolDisplayPart>();
            switch (Kind.Value)
            {
                case "var":      
                case "local var":
                case "parameter":
                case "function":
                    var suffixKeyword = DisplayParts.Where(p => p.Kind.Value == "keyword");
                    if (suffixKeyword.Any())
                        suffixParts.Add(suffixKeyword.Last());
                    return suffixParts;
            }
            return null;
        }

        public string ToDisplayString()
        {
            var prefix = string.Empty;
            var separator = string.Empty;
            var parts = GetPrefixParts();
            if (parts != null)
            {
                foreach (var part in parts)
                    prefix = string.IsNullOrEmpty(prefix) ? part.Text : string.Format("{0}: {1}", prefix, part.Text);
            }

            parts = GetParamParts();
            string parameters = string.Empty;
            if (parts != null)
            {
                foreach (var part in parts)
                {
                    // The separator depends on the current part: a keyword is joined to what
                    // precedes it with ": ", anything else with ", ". For the parts a, number, b,
                    // number this yields "a: number, b: number".
                    separator = part.Kind.Value == "keyword" ? ": " : ", ";
                    parameters = string.IsNullOrEmpty(parameters) ? part.Text : string.Format("{0}{1}{2}", parameters, separator, part.Text);
                }
            }

            // Parentheses are added when at least one argument part was collected, or for a
            // function, so variables get no "()".
            if(!string.IsNullOrEmpty(parameters) || Kind.Value == "function")
                prefix = string.Format("{0}({1})", prefix, parameters);

            parts = GetSuffixParts();
            if (parts != null)
            {
                foreach (var part in parts)
                    prefix = string.IsNullOrEmpty(prefix) ? part.Text : string.Format("{0}: {1}", prefix, part.Text);
            }

            // Traced for a function add with the parts add, parameterName a, keyword number,
            // parameterName b, keyword number and a return keyword number, the result is "add(a:
            // number, b: number): number". A function with no parameters still gets "()". Any
            // other kind has no prefix or suffix, so its result is every part wrapped in
            // parentheses.
            return prefix;
        }

        /// <summary>
        /// Joins the documentation texts with single spaces and returns an empty string when there
        /// are none.
        /// </summary>
        public string GetDescription()
        {
            var result = string.Empty;
            if (Documentation != null)
            {
                foreach (var part in Documentation)
                    result = string.IsNullOrEmpty(result) ? part.Text.ToString() : result + " " + part.Text.ToString();
            }

            return result;
        }
    }
}
