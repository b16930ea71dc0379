// Plain stand-in for the maker's editor text source (ITextSource, IEdit): lines of text with their
// bookmarks, modified lines, syntax errors, search results and line styles, and the notifications
// it sends; only the members that Veldevik.Editor.Wpf and its README example call.
using System;
using System.Collections.Generic;
using System.Linq;
using Veldevik.Syntax;
using SD = System.Drawing;

namespace Veldevik.Editor.Wpf
{
    /// <summary>
    /// What changed, as a notification tells it.
    /// </summary>
    [Flags]
    public enum NotifyState
    {
        None = 0,
        PositionChanged = 0x1,
        CountChanged = 0x2,
        BlockChanged = 0x4,
        BookMarkChanged = 0x8,
        Undo = 0x10,
        Edit = 0x20,
        Modified = 0x40,
        ModifiedChanged = 0x80,
        FirstSearchChanged = 0x100,
        TextParsed = 0x200,
        StringsChanged = 0x400,
        ScrollingOptionsChanged = 0x800,
        ScrollingOriginChanged = 0x1000,
        TextLineChanged = 0x2000,
    }

    public interface INotifier
    {
        void Notification(object sender, EventArgs e);
    }

    public class PositionChangedEventArgs : EventArgs
    {
    }

    public class BlockDeletingEventArgs : EventArgs
    {
    }

    public class CodeCompletionArgs : EventArgs
    {
    }

    public class PropertyChangedEventArgs<T> : EventArgs
    {
        public PropertyChangedEventArgs(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; }

        public T NewValue { get; }
    }

    /// <summary>
    /// A range of text from StartPoint to EndPoint, as (column, line).
    /// </summary>
    public class TextRange
    {
        public TextRange(SD.Point startPoint, SD.Point endPoint)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
        }

        public SD.Point StartPoint { get; }

        public SD.Point EndPoint { get; }
    }

    public interface IBookMark
    {
        int Index { get; }

        int Line { get; }

        SD.Point Position { get; }
    }

    public class BookMark : IBookMark
    {
        public BookMark(int index, SD.Point position)
        {
            Index = index;
            Position = position;
        }

        public int Index { get; }

        public int Line => Position.Y;

        public SD.Point Position { get; }
    }

    public class BookMarks : List<IBookMark>
    {
        /// <summary>
        /// The index of the bookmark on the line, or -1.
        /// </summary>
        public int GetBookMark(int line)
        {
            IBookMark bookMark = this.FirstOrDefault(x => x.Line == line);
            return bookMark != null ? bookMark.Index : -1;
        }

        public IBookMark FindBookMark(int index)
        {
            return this.FirstOrDefault(x => x.Index == index);
        }
    }

    public class ModifiedLine
    {
        public ModifiedLine(int index, bool saved)
        {
            Index = index;
            Saved = saved;
        }

        public int Index { get; }

        public bool Saved { get; }
    }

    public class SyntaxError
    {
        public SyntaxError(SD.Point position, int length, SyntaxErrorType errorType)
        {
            Position = position;
            Length = length;
            ErrorType = errorType;
        }

        public SD.Point Position { get; }

        public int Length { get; }

        public SyntaxErrorType ErrorType { get; }
    }

    /// <summary>
    /// A style of a line, or of a range of it, that refers to one of the editor's LineStyles.
    /// </summary>
    public interface ILineStyle
    {
        int Line { get; }

        int Pos { get; }

        TextRange Range { get; }

        int Priority { get; }

        int Index { get; }
    }

    public class LineStyle : ILineStyle
    {
        public LineStyle(int line, int index)
        {
            Line = line;
            Index = index;
        }

        public int Line { get; }

        public int Pos { get; set; }

        public TextRange Range { get; set; }

        public int Priority { get; set; }

        public int Index { get; }
    }

    public class LineStyles : List<ILineStyle>
    {
        /// <summary>
        /// Fills styles with the styles of the line.
        /// </summary>
        public void GetLineStyles(int line, IList<ILineStyle> styles)
        {
            styles.Clear();
            foreach (var style in this.Where(x => x.Line == line))
                styles.Add(style);
        }
    }

    public interface ITextSource
    {
        NotifyState State { get; }

        IList<string> Lines { get; }

        BookMarks BookMarks { get; }

        IList<ModifiedLine> ModifiedLines { get; }

        IList<SyntaxError> SyntaxErrors { get; }

        IList<TextRange> SearchResults { get; }

        LineStyles LineStyles { get; }

        void AddNotifier(INotifier notifier);

        void RemoveNotifier(INotifier notifier);

        /// <summary>
        /// Tells every notifier that the state changed.
        /// </summary>
        void Notify(NotifyState state);
    }

    public interface IEdit
    {
        bool LineIsReadonly(int line);
    }

    public class EditTextSource : ITextSource, IEdit
    {
        readonly List<INotifier> notifiers = new List<INotifier>();

        public NotifyState State { get; private set; }

        public IList<string> Lines { get; } = new List<string>();

        public BookMarks BookMarks { get; } = new BookMarks();

        public IList<ModifiedLine> ModifiedLines { get; } = new List<ModifiedLine>();

        public IList<SyntaxError> SyntaxErrors { get; } = new List<SyntaxError>();

        public IList<TextRange> SearchResults { get; } = new List<TextRange>();

        public LineStyles LineStyles { get; } = new LineStyles();

        public bool ReadOnly { get; set; }

        public bool LineIsReadonly(int line)
        {
            return ReadOnly;
        }

        public void AddNotifier(INotifier notifier)
        {
            notifiers.Add(notifier);
        }

        public void RemoveNotifier(INotifier notifier)
        {
            notifiers.Remove(notifier);
        }

        public void Notify(NotifyState state)
        {
            State = state;
            foreach (var notifier in notifiers.ToArray())
                notifier.Notification(this, EventArgs.Empty);
            State = NotifyState.None;
        }
    }
}
