namespace CysaTor
{
    /// <summary>
    /// One completion offered at a position: the name to insert and the kind of its element.
    /// </summary>
    public class CompletionEntry
    {
        public CompletionEntry(string name, string kind)
        {
            Name = name;
            Kind = new ScriptElementKind(kind);
        }

        public string Name { get; }

        public ScriptElementKind Kind { get; }
    }
}
