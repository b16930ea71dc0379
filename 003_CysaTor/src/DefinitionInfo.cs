/*
 * Immutable record of a symbol's definition: file, TextSpan, kind and name, plus the containing
 * element's kind and name, all stored as given without checks.
 */
namespace CysaTor
{
    public class DefinitionInfo
    {
        public DefinitionInfo(string fileName, TextSpan textSpan, ScriptElementKind kind, string name, ScriptElementKind containerKind, string containerName)
        {
            FileName = fileName;
            TextSpan = textSpan;
            Kind = kind;
            Name = name;
            ContainerKind = containerKind;
            ContainerName = containerName;
        }

        public string FileName { get; }

        public TextSpan TextSpan { get; }

        public ScriptElementKind Kind { get; }

        public string Name { get; }

        public ScriptElementKind ContainerKind { get; }

        public string ContainerName { get; }
    }
}
