/*
 * Collects the overloads offered for one call, with the applicable span, the selected item and the
 * current argument position. Items is an array snapshot, and nothing checks that SelectedItemIndex
 * lies within Items or that ArgumentIndex lies within ArgumentCount.
 */
using System.Collections.Generic;
using System.Linq;

namespace CysaTor
{
    public class SignatureHelpItems
    {
        public SignatureHelpItems(IEnumerable<SignatureHelpItem> items, TextSpan applicableSpan, int selectedItemIndex, int argumentIndex, int argumentCount)
        {
            Items = items.ToArray();
            ApplicableSpan = applicableSpan;
            SelectedItemIndex = selectedItemIndex;
            ArgumentIndex = argumentIndex;
            ArgumentCount = argumentCount;
        }

        public IReadOnlyCollection<SignatureHelpItem> Items { get; }

        public TextSpan ApplicableSpan { get; }

        public int SelectedItemIndex { get; }

        public int ArgumentIndex { get; }

        public int ArgumentCount { get; }
    }
}
