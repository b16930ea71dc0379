/*
 * Pairs a display label with the TextSpan of the region it names, stored unchecked.
 */
using System;

namespace CysaTor
{
    public class OutliningSpan
    {
        public OutliningSpan(string displayName, TextSpan span)
        {
            DisplayName = displayName;
            Span = span;
        }

        public string DisplayName { get; }

        public TextSpan Span { get; }
    }
}
