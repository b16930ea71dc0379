namespace CysaTor
{
    /// <summary>
    /// TypeScript's diagnostic category numbers.
    /// </summary>
    public enum DiagnosticCategory
    {
        Warning = 0,
        Error = 1,
        Suggestion = 2,
        Message = 3,
    }
}
