/*
 * Holds the values the debugging features pass around: the outcome of evaluating an expression, a
 * breakpoint and an execution position. ExpressionEvaluationResult can be built only through Ok or
 * Fail, so one of Value and ErrorMessage is set and the other is null. Breakpoint and
 * ExecutionPosition take equality, hashing and text from ValueObject, and both are keyed only by
 * file and line.
 */
using System;

namespace CysaTor
{
    public class ExpressionEvaluationResult
    {
        private ExpressionEvaluationResult(string expression, string value, string errorMessage)
        {
            Value = value;
            Expression = expression;
            ErrorMessage = errorMessage;
        }

        public static ExpressionEvaluationResult Ok(string expression, string value) =>
            new ExpressionEvaluationResult(expression, value, null);

        public static ExpressionEvaluationResult Fail(string expression, string errorMessage) =>
            new ExpressionEvaluationResult(expression, null, errorMessage);

        public string Value { get; private set; }

        public string Expression { get; private set; }

        public string ErrorMessage { get; private set; }
    }

    public class Breakpoint : ValueObject<Breakpoint>
    {
        internal Breakpoint(string fileName, int lineNumber)
        {
            FilePath = fileName;
            LineNumber = lineNumber;
        }

        public string FilePath { get; private set; }

        /// <summary>
        /// Always true, since no disabled state is kept.
        /// </summary>
        public bool Enabled => true;

        public int LineNumber { get; private set; }

        protected override bool EqualsCore(Breakpoint other) =>
            FilePath == other.FilePath && LineNumber == other.LineNumber;

        /// <summary>
        /// FromObjects calls GetHashCode on each argument, so a null FilePath makes hashing throw.
        /// </summary>
        protected override int GetHashCodeCore() =>
            HashCode.FromObjects(FilePath, LineNumber);

        protected override string ToStringCore() => $"{FilePath}, {LineNumber}";
    }

    public class ExecutionPosition : ValueObject<ExecutionPosition>
    {
        public ExecutionPosition(string file, int line)
        {
            File = file;
            // A new position covers one whole line: start and end line both equal the line, and
            // the columns run from 0 to 1000.
            Line = StartLine = EndLine = line;
            StartColumn = 0;
            EndColumn = 1000;
        }

        public string File { get; set; }

        public int Line { get; set; }

        public int StartLine { get; set; }

        public int EndLine { get; set; }

        public int StartColumn { get; set; }

        public int EndColumn { get; set; }

        /// <summary>
        /// Only File and Line count, so two positions on one line with different column or line
        /// spans are equal.
        /// </summary>
        protected override bool EqualsCore(ExecutionPosition other) =>
            File == other.File && Line == other.Line;

        protected override int GetHashCodeCore() =>
            HashCode.FromObjects(File, Line);

        protected override string ToStringCore() => $"{File}, {Line}";
    }
}
