/*
 * Holds one diagnostic message with its category, located by Start and Length rather than by an
 * end offset as TextSpan is.
 */
namespace CysaTor
{
    public class Diagnostics
    {
        public Diagnostics(string message, int start, int length, DiagnosticCategory category)
        {
            Message = message;
            Start = start;
            Length = length;
            Category = category;
        }

        public string Message { get; }

        public int Start { get; }

        public int Length { get; }

        public DiagnosticCategory Category { get; }
    }
}
