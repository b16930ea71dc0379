namespace CysaTor
{
    /// <summary>
    /// TypeScript's syntax kind numbers (TypeScript 5.9), which Parser casts into Node.Kind. Kinds
    /// not named here keep their number.
    /// </summary>
    public enum SyntaxKind
    {
        Unknown = 0,
        Identifier = 80,
        FunctionDeclaration = 263,
        SourceFile = 308,
    }
}
