using System;
using Veldevik.Syntax.Lexer;

namespace Veldevik.Editor.Wpf
{
    /// <summary>
    /// A run of a display line that VisualLine turns into a text fragment.
    /// </summary>
    public class TextFragmentRenderingArgs
    {
        public string Line { get; set; }

        public StringItemInfo Style { get; set; }

        public IEditLineStyle LineStyle { get; set; }

        public bool InSelection { get; set; }

        public int LineIndex { get; set; }

        public int StartCharIndex { get; set; }

        public int EndCharIndex { get; set; }

        public bool IsSpecialSymbol { get; set; }
    }

    /// <summary>
    /// Arguments of TextEditor.ModifyTextDisplay: a handler may change Data before it is drawn.
    /// Args is null for the active outline area.
    /// </summary>
    public class ModifyTextDisplayEventArgs : EventArgs
    {
        public ModifyTextDisplayEventArgs(TextFragmentRenderingArgs args, TextFragmentData data)
        {
            Args = args;
            Data = data;
        }

        public TextFragmentRenderingArgs Args { get; }

        public TextFragmentData Data { get; }
    }
}
