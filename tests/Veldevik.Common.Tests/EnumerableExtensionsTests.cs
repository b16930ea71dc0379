/*
 * Tests for the search, concatenation and hash helpers in EnumerableExtensions. IndexOf and
 * IndexOfFirst give the first match or -1 and reject null arguments. Concat treats null as empty.
 * GetItemsHashCode depends on the order of the items.
 */
using System;
using Xunit;

namespace Veldevik.Common.Tests
{
    public class EnumerableExtensionsTests
    {
        [Fact]
        public void IndexOfFindsTheFirstMatchOrMinusOne()
        {
            var items = new[] { "a", null, "b", "b" };
            Assert.Equal(2, items.IndexOf("b"));
            // null is matched as an item like any other.
            Assert.Equal(1, items.IndexOf(null));
            Assert.Equal(-1, items.IndexOfFirst(s => s == "c"));
            Assert.Equal(-1, new string[0].IndexOf("a"));
            Assert.Throws<ArgumentNullException>(() => ((string[])null).IndexOf("a"));
            Assert.Throws<ArgumentNullException>(() => items.IndexOfFirst(null));
        }

        [Fact]
        public void ConcatTreatsNullAsEmpty()
        {
            Assert.Equal(new[] { 1, 2, 3 }, EnumerableExtensions.Concat(new[] { 1 }, new[] { 2, 3 }));
            Assert.Equal(new[] { 2 }, EnumerableExtensions.Concat(null, new[] { 2 }));
            Assert.Empty(EnumerableExtensions.Concat<int>(null, null));
        }

        [Fact]
        public void ItemsHashCodeDependsOnOrder()
        {
            // The hash starts at 19 and takes h × 31 + item for each item in turn: (19 × 31 + 1) ×
            // 31 + 2. With a selector, each item is mapped first, so 1 and 2 count as 10 and 20.
            Assert.Equal((19 * 31 + 1) * 31 + 2, EnumerableExtensions.GetItemsHashCode(new[] { 1, 2 }));
            Assert.NotEqual(EnumerableExtensions.GetItemsHashCode(new[] { 1, 2 }), EnumerableExtensions.GetItemsHashCode(new[] { 2, 1 }));
            Assert.Equal((19 * 31 + 10) * 31 + 20, EnumerableExtensions.GetItemsHashCode(new[] { 1, 2 }, i => i * 10));
        }
    }
}
