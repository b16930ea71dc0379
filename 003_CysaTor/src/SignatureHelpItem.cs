/*
 * Models signature help for one overload and its parameters, and flattens their display parts into
 * plain strings. SignatureHelpItem and SignatureHelpParameter both filter parts by Kind.Value or
 * by text and join the kept texts with single spaces, so any punctuation that survives a filter is
 * spaced out too. Constructors copy every sequence to an array, so a null sequence throws.
 */
using System.Collections.Generic;
using System.Linq;

namespace CysaTor
{
    public class SignatureHelpItem
    {
        public SignatureHelpItem(IEnumerable<SymbolDisplayPart> prefixDisplayParts, IEnumerable<SymbolDisplayPart> suffixDisplayParts, IEnumerable<SymbolDisplayPart> separatorDisplayParts, IEnumerable<SymbolDisplayPart> documentation, IEnumerable<SignatureHelpParameter> parameters, IEnumerable<JsDocTagInfo> tags, bool isVariadic)
        {
            PrefixDisplayParts = prefixDisplayParts.ToArray();
            SuffixDisplayParts = suffixDisplayParts.ToArray();
            SeparatorDisplayParts = separatorDisplayParts.ToArray();
            Documentation = documentation.ToArray();
            Parameters = parameters.ToArray();
            Tags = tags.ToArray();
            IsVariadic = isVariadic;
        }

        public IReadOnlyCollection<SymbolDisplayPart> PrefixDisplayParts { get; }

        public IReadOnlyCollection<SymbolDisplayPart> SuffixDisplayParts { get; }

        public IReadOnlyCollection<SymbolDisplayPart> SeparatorDisplayParts { get; }

        public IReadOnlyCollection<SymbolDisplayPart> Documentation { get; }

        public IReadOnlyCollection<SignatureHelpParameter> Parameters { get; }

        public IReadOnlyCollection<JsDocTagInfo> Tags { get; }

        public bool IsVariadic { get; }

        /// <summary>
        /// Drops only parts whose text is exactly "(". Prefix parts add, ( give "add", while a
        /// generic prefix foo, &lt;, T, &gt;, ( gives "foo &lt; T &gt;".
        /// </summary>
        IEnumerable<SymbolDisplayPart> GetDisplayParts()
        {
            return PrefixDisplayParts.Where(p => p.Text.ToString() != "(");
        }
        /// <summary>
        /// Keeps only the keyword parts of the suffix: for suffix parts ), :, space, number,
        /// GetDataType returns "number", and several keywords come back joined by spaces.
        /// </summary>
        IEnumerable<SymbolDisplayPart> GetDataTypeParts()
        {
            return SuffixDisplayParts.Where(p => p.Kind.Value == "keyword");
        }

        public string ToDisplayString()
        {
            var result = string.Empty;

            var parts = GetDisplayParts();
            if (parts != null)
            {
                foreach (var part in parts)
                    result = string.IsNullOrEmpty(result) ? part.Text.ToString() : result + " " + part.Text.ToString();
            }

            return result;
        }

        /// <summary>
        /// Returns an empty string when no suffix part has the kind keyword.
        /// </summary>
        public string GetDataType()
        {
            var result = string.Empty;

            var parts = GetDataTypeParts();
            if (parts != null)
            {
                foreach (var part in parts)
                    result = string.IsNullOrEmpty(result) ? part.Text.ToString() : result + " " + part.Text.ToString();
            }

            return result;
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

    public class SignatureHelpParameter
    {
        public SignatureHelpParameter(string name, IEnumerable<SymbolDisplayPart> documentation, IEnumerable<SymbolDisplayPart> displayParts, bool isOptional)
        {
            Name = name;
            Documentation = documentation.ToArray();
            DisplayParts = displayParts.ToArray();
            IsOptional = isOptional;
        }

        public string Name { get; }

        public bool IsOptional { get; }

        /// <summary>
        /// Documentation and DisplayParts are public fields, not get-only properties, so callers
        /// can reassign them after construction. GetDescription skips a null Documentation, but the
        /// display part methods call Where on DisplayParts, which throws ArgumentNullException for
        /// null.
        /// </summary>
        public IReadOnlyCollection<SymbolDisplayPart> Documentation;

        public IReadOnlyCollection<SymbolDisplayPart> DisplayParts;

        /// <summary>
        /// For the display parts a, :, space, number, ToDisplayString returns "a" and GetDataType
        /// returns "number"; a parameter with no keyword parts has an empty data type.
        /// </summary>
        IEnumerable<SymbolDisplayPart> GetDisplayParts()
        {
            return DisplayParts.Where(p => p.Kind.Value == "parameterName");
        }
        IEnumerable<SymbolDisplayPart> GetDataTypeParts()
        {
            return DisplayParts.Where(p => p.Kind.Value == "keyword");
        }

        public string ToDisplayString()
        {
            var result = string.Empty;

            var parts = GetDisplayParts();
            if (parts != null)
            {
                foreach (var part in parts)
                    result = string.IsNullOrEmpty(result) ? part.Text.ToString() : result + " " + part.Text.ToString();
            }

            return result;
        }

        public string GetDataType()
        {
            var result = string.Empty;

            var parts = GetDataTypeParts();
            if (parts != null)
            {
                foreach (var part in parts)
                    result = string.IsNullOrEmpty(result) ? part.Text.ToString() : result + " " + part.Text.ToString();
            }

            return result;
        }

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
