/*
 * Marks a region by Start and End offsets without checks and prints as "Start - End", so
 * TextSpan(4, 9) gives "4 - 9".
 */
namespace CysaTor
{
    public class TextSpan
    {
        public TextSpan(int start, int end)
        {
            Start = start;
            End = end;
        }

        public int Start { get; }

        public int End { get; }

        public override string ToString()
        {
            return Start + " - " + End;
        }
    }
}
