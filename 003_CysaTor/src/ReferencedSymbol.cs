/*
 * Defines the data for reference searches and text edits. A ReferencedSymbol pairs a
 * ReferencedSymbolDefinitionInfo, which adds display parts to DefinitionInfo, with ReferenceEntry
 * items, each a DocumentSpan plus access flags. TextInsertion and TextChange carry new text
 * together with a caret offset or a target span. Constructors copy input sequences to arrays, so a
 * null sequence throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CysaTor
{
    /// <summary>
    /// A definition together with every reference to it.
    /// </summary>
    public class ReferencedSymbol
    {
        /// <summary>
        /// References is a snapshot: later changes to the passed sequence do not appear, and a null
        /// sequence throws ArgumentNullException.
        /// </summary>
        public ReferencedSymbol(ReferencedSymbolDefinitionInfo definition, IEnumerable<ReferenceEntry> references)
        {
            Definition = definition;
            References = references.ToArray();
        }

        public ReferencedSymbolDefinitionInfo Definition { get; }

        public IReadOnlyCollection<ReferenceEntry> References { get; }
    }

    public class DocumentSpan
    {
        public DocumentSpan(TextSpan textSpan, string fileName)
        {
            TextSpan = textSpan;
            FileName = fileName;
        }

        public TextSpan TextSpan { get; }

        public string FileName { get; }
    }

    public class ReferencedSymbolDefinitionInfo: DefinitionInfo
    {
        public ReferencedSymbolDefinitionInfo(string fileName, TextSpan textSpan, ScriptElementKind kind, string name, ScriptElementKind containerKind, string containerName, IEnumerable<SymbolDisplayPart> displayParts) : base(fileName, textSpan, kind, name, containerKind, containerName)
        {
            DisplayParts = displayParts.ToArray();
        }

        public IReadOnlyCollection<SymbolDisplayPart> DisplayParts { get; }
    }

    public class ReferenceEntry : DocumentSpan
    {
        public ReferenceEntry(TextSpan textSpan, string fileName, bool isWriteAccess, bool isDefinition, bool? isInString) : base(textSpan, fileName)
        {
            IsWriteAccess = isWriteAccess;
            IsDefinition = isDefinition;
            IsInString = isInString;
        }

        public bool IsWriteAccess { get; }

        public bool IsDefinition { get; }

        /// <summary>
        /// Nullable, so null is kept as a third state of its own rather than being read as false.
        /// </summary>
        public bool? IsInString { get; }
    }

    public class TextInsertion
    {
        public TextInsertion(string newText, int caretOffset)
        {
            NewText = newText;
            CaretOffset = caretOffset;
        }

        public string NewText { get; }

        public int CaretOffset { get; }
    }

    public class TextChange
    {
        /// <summary>
        /// Only stores the span and the replacement text; nothing here applies the change or checks
        /// the span.
        /// </summary>
        public TextChange(TextSpan span, string newText)
        {
            Span = span;
            NewText = newText;
        }

        public TextSpan Span { get; }

        public string NewText { get; }
    }
}
