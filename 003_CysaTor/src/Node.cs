/*
 * Syntax node with text, Start and End offsets, kind and children; Children stays null when null
 * is passed, otherwise it is an array copied at construction.
 */
using System.Collections.Generic;
using System.Linq;

namespace CysaTor
{
    public class Node
    {
        public Node(string text, int start, int end, SyntaxKind kind, IEnumerable<Node> children)
        {
            Text = text;
            Start = start;
            End = end;
            Kind = kind;
            if (children != null)
                Children = children.ToArray();
        }

        public string Text { get; }

        public int Start { get; }

        public int End { get; }

        public SyntaxKind Kind { get; }

        public IReadOnlyCollection<Node> Children { get; }
    }
}
