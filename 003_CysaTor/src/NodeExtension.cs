using System.Collections.Generic;
using System.Linq;

namespace CysaTor
{
    public static class NodeExtension
    {
        /// <summary>
        /// Searches for and retrieves the deepest node in the
        /// tree that contains the specified position in its range.
        /// </summary>
        internal static Node FindNode(
            this Node root,
            int pos,
            IComparer<Node> comparer)
        {
            // The walk descends one level per step into the last child whose range the comparer
            // reports as containing pos, and it stops when no child matches.
            var result = root;
            Node? last = null;
            var searchInterval = new Node(string.Empty, pos, pos, SyntaxKind.Unknown, null);
            while (result != null)
            {
                last = result;
                if (result.Children != null)
                {
                    result = result.Children.FindLast(
                            searchInterval,
                            out int i,
                            comparer)
                        ? result.Children.ElementAt(i)
                        : null;
                }
                // A node built without children ends the walk.
                else result = null;
            }

            // This is the deepest node reached, which is root itself when no child matches.
            return last;
        }

        /// <summary>
        /// Searches for and retrieves a node that has the specified kind
        /// and contains the specified position (these can be the same node
        /// if the kind of the node or any of its descendants matches the given kind)
        /// </summary>
        internal static Node FindNode(
            this Node root,
            int pos,
            SyntaxKind kind,
            IComparer<Node> comparer)
        {
            var result = root;
            Node? last = null;
            var searchInterval = new Node(
                text: string.Empty,
                start: pos,
                end: pos,
                kind: kind,
                children: null);
            while (result != null)
            {
                // The deepest matching node wins, because each match on the way down overwrites
                // the last one.
                if (result.Kind == kind)
                {
                    last = result;
                }

                if (result.Children != null)
                {
                    result = result.Children.FindLast(
                            searchInterval,
                            out int i,
                            comparer)
                        ? result.Children.ElementAt(i)
                        : null;
                }
                // A node built without children ends the walk.
                else result = null;
            }

            return last;
        }

        public static Node FindNode(this Node root, int pos)
        {
            return FindNode(root, pos, new NodeComparer());
        }

        public static Node FindNode(this Node root, int pos, SyntaxKind kind)
        {
            return FindNode(root, pos, kind, new NodeComparer());
        }

        /// <summary>
        /// A binary search that finds the highest index comparing equal, so it needs nodes sorted
        /// by Start. When nothing matches, index is the insertion point; for an empty collection
        /// that is 0 and the result is false.
        /// </summary>
        public static bool FindLast(
            this IReadOnlyCollection<Node> nodes,
            Node obj,
            out int index,
            IComparer<Node> comparer)
        {
            int comparison;
            int low = 0;
            int high = nodes.Count - 1;
            int m = low;
            int comparisonIndex = 0;
            bool found = false;

            while (low <= high)
            {
                m = (low + high) >> 1;
                comparison = comparer.Compare(nodes.ElementAt(m), obj);
                if (comparison > 0) high = m - 1;
                else
                {
                    // On equality the search keeps moving right, so the last match, not the first,
                    // is recorded.
                    low = m + 1;
                    if (comparison == 0)
                    {
                        comparisonIndex = m;
                        found = true;
                    }
                }
            }

            index = found ? comparisonIndex : low;

            return found;
        }

        internal class NodeComparer : IComparer<Node>
        {
            public int Compare(Node x, Node y)
            {
                // Returns 0 when x's range holds the position y.Start, -1 when x lies before it and
                // 1 when x lies after it, so FindLast moves towards the node that holds it.
                if (y.Start >= x.Start && y.Start <= x.End) return 0;
                else if (y.Start > x.Start)
                    return -1;
                return 1;
            }
        }
    }
}
