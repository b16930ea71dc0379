using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Veldevik.Editor.Wpf
{
    /// <summary>
    /// Kinds of marks on the editor's vertical scroll bar.
    /// </summary>
    public enum ScrollBarAnnotationType
    {
        UnsavedChange,
        SavedChange,
        Bookmark,
        Custom,
        SearchResult,
        SyntaxError,
        SyntaxWarning,
        SyntaxInfo,
        CursorPosition,
    }

    /// <summary>
    /// Groups of annotations that can be switched on and off together.
    /// </summary>
    [Flags]
    public enum ScrollBarAnnotationKinds
    {
        None = 0,
        Error = 0x1,
        CursorPosition = 0x2,
        Bookmark = 0x4,
        Change = 0x8,
        SearchResult = 0x10,
        Custom = 0x20,
        All = Error | CursorPosition | Bookmark | Change | SearchResult | Custom,
    }

    /// <summary>
    /// Column of the scroll bar track a mark is drawn in.
    /// </summary>
    public enum ScrollBarAnnotationHorizontalAlignment
    {
        Stretch,
        Left,
        Center,
        Right,
    }

    /// <summary>
    /// Placement of a mark within the slot of its text line.
    /// </summary>
    public enum ScrollBarAnnotationVerticalAlignment
    {
        Stretch,
        Top,
        Center,
        Bottom,
    }

    /// <summary>
    /// One mark at a text line.
    /// </summary>
    public class ScrollBarAnnotation
    {
        public ScrollBarAnnotation(ScrollBarAnnotationType type, int textLineNumber)
        {
            Type = type;
            TextLineNumber = textLineNumber;
        }

        public ScrollBarAnnotationType Type { get; }

        public int TextLineNumber { get; }
    }

    /// <summary>
    /// How marks of one type are drawn: column, placement, colour and height.
    /// </summary>
    public class ScrollBarAnnotationTypeAppearance
    {
        public ScrollBarAnnotationTypeAppearance(
            ScrollBarAnnotationHorizontalAlignment horizontalAlignment,
            ScrollBarAnnotationVerticalAlignment verticalAlignment,
            Color color,
            double height)
        {
            HorizontalAlignment = horizontalAlignment;
            VerticalAlignment = verticalAlignment;
            Color = color;
            Height = height;
        }

        public ScrollBarAnnotationHorizontalAlignment HorizontalAlignment { get; }

        public ScrollBarAnnotationVerticalAlignment VerticalAlignment { get; }

        public Color Color { get; }

        public double Height { get; }
    }

    /// <summary>
    /// A mark ready to paint: its line together with the appearance of its type.
    /// </summary>
    public class ScrollBarAnnotationPaintData : ScrollBarAnnotationTypeAppearance
    {
        public ScrollBarAnnotationPaintData(
            ScrollBarAnnotationType type,
            int textLineNumber,
            ScrollBarAnnotationHorizontalAlignment horizontalAlignment,
            ScrollBarAnnotationVerticalAlignment verticalAlignment,
            Color color,
            double height)
            : base(horizontalAlignment, verticalAlignment, color, height)
        {
            Type = type;
            TextLineNumber = textLineNumber;
        }

        public ScrollBarAnnotationType Type { get; }

        public int TextLineNumber { get; }
    }

    /// <summary>
    /// Arguments of ScrollBarAnnotations.CustomAnnotationsRequested: handlers set the custom marks.
    /// </summary>
    public class ScrollBarCustomAnnotationsEventArgs : EventArgs
    {
        public IEnumerable<ScrollBarAnnotationPaintData> Annotations { get; set; }
    }

    /// <summary>
    /// Scroll bar annotations of an editor.
    /// </summary>
    public interface IScrollBarAnnotations
    {
        /// <summary>
        /// Whether annotations are shown: the editor's scrolling options ask for them on its own
        /// scroll bar.
        /// </summary>
        bool Enabled { get; }

        /// <summary>
        /// The kinds of annotations shown.
        /// </summary>
        ScrollBarAnnotationKinds EnabledAnnotationKinds { get; set; }

        /// <summary>
        /// Joins the annotations to the editor.
        /// </summary>
        void Initialize(TextEditor editor);

        /// <summary>
        /// Redraws the annotations.
        /// </summary>
        void Invalidate();

        /// <summary>
        /// Sets how annotations of a type are drawn.
        /// </summary>
        void SetAnnotationTypeAppearance(ScrollBarAnnotationType type, ScrollBarAnnotationTypeAppearance appearance);
    }

    /// <summary>
    /// Paints annotations on the editor's vertical scroll bar.
    /// </summary>
    public interface IScrollBarAnnotationsPainter : IDisposable
    {
        void Initialize(TextEditor editor, IScrollBarAnnotationsPainterSite site);

        void RedrawAnnotations();

        void Paint(DrawingContext drawingContext, Rect paintRect);
    }

    /// <summary>
    /// What a painter paints: the annotations with their appearance.
    /// </summary>
    public interface IScrollBarAnnotationsPainterSite
    {
        IEnumerable<ScrollBarAnnotationPaintData> GetAnnotationsPaintData();
    }

    /// <summary>
    /// Where annotations come from, and who is told when they change.
    /// </summary>
    public interface IScrollBarAnnotationsSource : IDisposable
    {
        IEnumerable<ScrollBarAnnotation> GetAnnotations(ScrollBarAnnotationKinds kinds);

        void Initialize(TextEditor edit, Action annotationsChangedAction);
    }
}
