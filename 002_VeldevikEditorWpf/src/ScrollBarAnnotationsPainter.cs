/*
 * Paints the annotation data supplied by a site as filled rectangles over the editor's vertical
 * scroll bar. RedrawAnnotations finds the visible vertical scroll bar, gets its adorner layer
 * through a lazily created adorner manager that is given this painter, and asks the layer to
 * update. Paint scales each annotation's text line to a vertical position in the paint rectangle
 * and places it in one of three horizontal lanes or across the full width. It groups the
 * rectangles by color into one geometry per color and fills the groups in z-order with brushes
 * cached per color. Initialize has to run before either method, since both read the editor and
 * Paint reads the site.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using Veldevik.Common;
using Veldevik.Common.Wpf;

namespace Veldevik.Editor.Wpf
{
    /// <summary>
    /// Represents logic for painting annotations on the the scroll bar.
    /// </summary>
    public class ScrollBarAnnotationsPainter : IScrollBarAnnotationsPainter, IDisposable
    {
        /// <summary>
        /// Cache for brushes.
        /// </summary>
        Dictionary<Color, Brush> brushesCache = new Dictionary<Color, Brush>();

        /// <summary>
        /// Whether object is disposed.
        /// </summary>
        bool disposed = false;

        /// <summary>
        /// Editor.
        /// </summary>
        TextEditor editor;

        /// <summary>
        /// Scroll bar annotations site.
        /// </summary>
        IScrollBarAnnotationsPainterSite site;

        /// <summary>
        /// Scroll bar annotations adorned manager.
        /// </summary>
        ScrollBarAnnotationsAdornerManager adornerManager;

        /// <summary>
        /// Scroll bar annotations adorned manager getter/setter.
        /// </summary>
        protected ScrollBarAnnotationsAdornerManager AdornerManager
        {
            get
            {
                // Created on first use by RedrawAnnotations, through the overridable
                // CreateAdornerManager.
                if (adornerManager == null)
                    adornerManager = CreateAdornerManager();

                return adornerManager;
            }
        }

        /// <summary>
        /// Releases resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Initializes painter.
        /// </summary>
        /// <param name="editor">Editor.</param>
        /// <param name="site">Site.</param>
        public void Initialize(TextEditor editor, IScrollBarAnnotationsPainterSite site)
        {
            // Only stores references; nothing is drawn until RedrawAnnotations or Paint is called.
            this.editor = editor;
            this.site = site;
        }

        /// <inheritdoc />
        public void RedrawAnnotations()
        {
            IScrolling scrolling = editor.Scrolling;
            // Each missing piece (scrolling, then the vertical bar) ends the redraw without
            // drawing anything.
            if (scrolling == null)
                return;

            ScrollBar scrollBar = scrolling.VScrollBar;
            if (scrollBar == null)
                return;

            // A hidden or collapsed bar is not redrawn.
            if (scrollBar.Visibility != Visibility.Visible)
                return;

            AdornerLayer adornerLayer = AdornerManager.GetOrCreateAdornerLayer(scrollBar);
            // If no layer is obtained for the bar, nothing is updated.
            if (adornerLayer == null)
                return;

            // Updating the layer for the scroll bar makes WPF re-render the adorners attached to
            // it, which is how a redraw gets requested.
            adornerLayer.Update(scrollBar);
        }

        /// <summary>
        /// Paints annotations.
        /// </summary>
        /// <param name="drawingContext">Context for drawing.</param>
        /// <param name="paintRect">Paint rectangle.</param>
        public virtual void Paint(DrawingContext drawingContext, Rect paintRect)
        {
            // Example: a 400-unit-tall rectangle over a 2000-line document gives 0.2 units per
            // line.
            double pointsPerLine = GetPointsPerLine(paintRect);
            // With 0.2 per line this is 0.7, so each annotation's slot reaches 0.35 above and
            // below its line position.
            double annotationHeight = pointsPerLine + 0.5; // 1/2 of the pixel above and below.
            double annotationHalfHeight = annotationHeight / 2;
            // Three lanes share the width with one-unit gaps; for a width of 18 the small width is
            // 5 and the wide width is 17.
            double annotationSmallWidth = paintRect.Width / 3 - 1;
            double annotationWideWidth = paintRect.Width - 1;

            // Materialized once, so the site's deferred query is enumerated a single time per
            // paint.
            ScrollBarAnnotationPaintData[] annotations = site.GetAnnotationsPaintData()
                                                            .ToArray();

            // Grouping by color, not by type, lets types that share a color be filled with one
            // geometry and one brush.
            IGrouping<Color, ScrollBarAnnotationPaintData>[] colorizedAnnotations
                = annotations.GroupBy(x => x.Color)
                             .ToArray();

            // Groups with higher rates come first and are drawn first, so lower-rated groups such
            // as the cursor position end up on top.
            IEnumerable<ScrollBarAnnotationPaintData>[] sortedAndGroupedAnnotations
                = SortAnnotationGroupsByZOrder(colorizedAnnotations).ToArray();

            foreach (IEnumerable<ScrollBarAnnotationPaintData> group
                                        in sortedAndGroupedAnnotations)
            {
                // Nonzero keeps overlapping rectangles of a group filled: every figure is wound
                // the same way, so overlaps are not cut out as they would be with EvenOdd.
                var rectsGeometry = new StreamGeometry() { FillRule = FillRule.Nonzero };

                // Disposing the context closes it, which finishes the geometry before it is drawn.
                using (StreamGeometryContext geometryContext = rectsGeometry.Open())
                {
                    foreach (ScrollBarAnnotationPaintData annotation in group)
                    {
                        double lineTop = (int)(annotation.TextLineNumber * pointsPerLine)
                                            + paintRect.Top;
                        // This is the appearance height, used later as an absolute height of the
                        // fill rectangle, not as a multiplier.
                        double annotationHeightFactor = annotation.Height;
                        // Item1 is the width and Item2 the offset from the paint rectangle's left
                        // edge.
                        Tuple<double, double> annotationWidthAndLeftEdge
                            = GetAnnotationWidthAndLeftEdge(
                                annotation.HorizontalAlignment,
                                annotationWideWidth,
                                annotationSmallWidth);
                        // The slot is centered on the line position: with the 0.7 height it starts
                        // 0.35 above lineTop.
                        var availableRect = new Rect(
                            paintRect.Left + annotationWidthAndLeftEdge.Item2,
                            lineTop - annotationHalfHeight,
                            annotationWidthAndLeftEdge.Item1,
                            annotationHeight);

                        // Only adds a figure to the group's geometry; nothing reaches the drawing
                        // context until the whole group is built.
                        DrawAnnotation(geometryContext,
                                        annotation,
                                        annotationHeightFactor,
                                        availableRect);
                    }
                }

                // First is safe because GroupBy never yields empty groups. No pen is passed, so
                // the rectangles are filled without outlines.
                drawingContext.DrawGeometry(GetBrush(group.First().Color), null, rectsGeometry);
            }
        }

        /// <summary>
        /// Creates scroll bar annotations adorned manager.
        /// </summary>
        /// <returns>Scroll bar annotations adorned manager.</returns>
        protected virtual ScrollBarAnnotationsAdornerManager CreateAdornerManager()
        {
            return new ScrollBarAnnotationsAdornerManager(this);
        }

        /// <summary>
        /// Frees object resources.
        /// </summary>
        /// <param name="disposing">True if disposing object.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                // Only the brush cache is cleared; the editor and site references are kept.
                brushesCache.Clear();
            }

            disposed = true;
        }

        /// <summary>
        /// Draws annotation.
        /// </summary>
        /// <param name="geometryContext">Geometry context.</param>
        /// <param name="annotation">Annotation.</param>
        /// <param name="annotationHeight">Annotation height.</param>
        /// <param name="availableRectangle">Rectangle where annotation can be drawn.</param>
        protected virtual void DrawAnnotation(StreamGeometryContext geometryContext,
                                               ScrollBarAnnotationPaintData annotation,
                                               double annotationHeight,
                                               Rect availableRectangle)
        {
            Rect annotationFillRect = GetAnnotationFillRectangle(availableRectangle,
                                                                  annotationHeight,
                                                                  annotation
                                                                      .VerticalAlignment);

            // The figure is filled and closed, so the last edge back to the top-left corner is
            // implied.
            geometryContext.BeginFigure(annotationFillRect.TopLeft, true, true);
            // The segments are not stroked, matching the null pen used when the geometry is drawn.
            geometryContext.PolyLineTo(new[] { annotationFillRect.TopRight,
                                                annotationFillRect.BottomRight,
                                                annotationFillRect.BottomLeft },
                                        false,
                                        false);
        }

        /// <summary>
        /// Returns rate for annotation type used for the sorting.
        /// </summary>
        /// <param name="type">Annotation type.</param>
        /// <returns>Rate for annotations type.</returns>
        protected virtual int RateAnnotationTypeForSoringByZOrder(ScrollBarAnnotationType
                                                                              type)
        {
            // Higher rates are drawn earlier and so lie underneath; the cursor position, at 10, is
            // drawn last.
            switch (type)
            {
                case ScrollBarAnnotationType.UnsavedChange:
                case ScrollBarAnnotationType.SavedChange:
                case ScrollBarAnnotationType.Bookmark:
                    return 50;
                case ScrollBarAnnotationType.SearchResult:
                    return 40;
                case ScrollBarAnnotationType.SyntaxWarning:
                case ScrollBarAnnotationType.SyntaxInfo:
                    return 30;
                case ScrollBarAnnotationType.SyntaxError:
                case ScrollBarAnnotationType.Custom:
                    return 20;
                case ScrollBarAnnotationType.CursorPosition:
                    return 10;
                default:
                    // An unlisted type throws here, and the exception leaves Paint when the groups
                    // are sorted.
                    throw Check.GetEnumValueNotSupportedException(type);
            }
        }

        /// <summary>
        /// Gets annotation fill rectangle.
        /// </summary>
        /// <param name="availableRectangle">Available rectangle.</param>
        /// <param name="annotationHeight">Annotation height.</param>
        /// <param name="verticalAlignment">Vertical alignment.</param>
        /// <returns>Annotation fill rectangle.</returns>
        Rect GetAnnotationFillRectangle(Rect availableRectangle,
                                         double annotationHeight,
                                         ScrollBarAnnotationVerticalAlignment
                                             verticalAlignment)
        {
            switch (verticalAlignment)
            {
                case ScrollBarAnnotationVerticalAlignment.Stretch:
                    // Stretch fills the whole slot when the slot is taller than the appearance
                    // height, and otherwise uses the appearance height centered on the slot.
                    // Example: at 20 units per line the slot is 20.5 tall and a height of 6 yields
                    // the full slot; at 0.2 per line the slot is 0.7 tall and the result is 6
                    // tall, centered.
                    return annotationHeight < availableRectangle.Height
                        ? availableRectangle
                        : availableRectangle
                                .WithHeight(annotationHeight)
                                .WithY(availableRectangle.Y
                                        + (availableRectangle.Height
                                            - annotationHeight) / 2);
                case ScrollBarAnnotationVerticalAlignment.Top:
                    // Keeps the slot's top edge and sets the height to the appearance height.
                    return availableRectangle.WithHeight(annotationHeight);
                case ScrollBarAnnotationVerticalAlignment.Center:
                    // Always uses the appearance height centered on the slot, even when that is
                    // taller than the slot.
                    return availableRectangle.WithHeight(annotationHeight)
                                              .WithY(availableRectangle.Y
                                                           + (availableRectangle.Height
                                                               - annotationHeight) / 2);
                case ScrollBarAnnotationVerticalAlignment.Bottom:
                    // Aligns the rectangle's bottom edge with the slot's bottom.
                    return availableRectangle.WithHeight(annotationHeight)
                                              .WithY(availableRectangle.Bottom
                                                          - annotationHeight);
                default:
                    throw Check.GetEnumValueNotSupportedException(verticalAlignment);
            }
        }

        /// <summary>
        /// Gets annotation width and left edge.
        /// </summary>
        /// <param name="alignment">Alignment.</param>
        /// <param name="fullWidth">Full width.</param>
        /// <param name="partWidth">Part width.</param>
        /// <returns>Annotation width and left edge.</returns>
        Tuple<double, double> GetAnnotationWidthAndLeftEdge(
                                        ScrollBarAnnotationHorizontalAlignment alignment,
                                        double fullWidth,
                                        double partWidth)
        {
            // Lane layout for a paint width of 18, where the part width is 5 and the full width
            // 17, as traced in the cases below.
            switch (alignment)
            {
                case ScrollBarAnnotationHorizontalAlignment.Stretch:
                    // Spans the whole paint width, since the full width plus one equals it.
                    return new Tuple<double, double>(fullWidth + 1, 0);
                case ScrollBarAnnotationHorizontalAlignment.Left:
                    // The left lane runs from 0 to 5.
                    return new Tuple<double, double>(partWidth, 0);
                case ScrollBarAnnotationHorizontalAlignment.Center:
                    // The middle lane starts at 6 and is 6 wide, ending at 12, one unit after the
                    // left lane.
                    return new Tuple<double, double>(partWidth + 1, partWidth + 1);
                case ScrollBarAnnotationHorizontalAlignment.Right:
                    // The right lane starts at 13 and is 5 wide, ending at 18, one unit after the
                    // middle lane.
                    return new Tuple<double, double>(partWidth,
                                                     (partWidth + 1) * 2 + 1);
                default:
                    throw Check.GetEnumValueNotSupportedException(alignment);
            }
        }

        /// <summary>
        /// Gets brush instance.
        /// </summary>
        /// <param name="color">Brush color.</param>
        /// <returns>Brush instance.</returns>
        Brush GetBrush(Color color)
        {
            Brush brush;

            // One brush per distinct color is created and reused across paints until disposal
            // clears the cache.
            if (!brushesCache.TryGetValue(color, out brush))
            {
                brush = new SolidColorBrush(color);
                brushesCache.Add(color, brush);
            }

            return brush;
        }

        /// <summary>
        /// Gets points per logic line.
        /// </summary>
        /// <param name="paintRect">Paint rectangle.</param>
        /// <returns>Points per logic line.</returns>
        double GetPointsPerLine(Rect paintRect)
        {
            // Uses the larger of the visible line capacity and the document's line count, so a
            // short document does not spread its few lines over the whole bar. Example: 10 lines
            // with room for 50 on screen and a 500-unit rectangle give 10 units per line, putting
            // the last line near 100 rather than 500.
            int lineCountForCalculation = editor.LinesInHeight > editor.Lines.Count
                ? editor.LinesInHeight
                : editor.Lines.Count;

            return paintRect.Height / lineCountForCalculation;
        }

        /// <summary>
        /// Sorts annotations by their z-order.
        /// </summary>
        /// <param name="annotations">Annotations.</param>
        /// <returns>Sorted annotations.</returns>
        IEnumerable<IEnumerable<ScrollBarAnnotationPaintData>>
                                            SortAnnotationGroupsByZOrder(
                                                IEnumerable<IGrouping<Color,
                                                                       ScrollBarAnnotationPaintData>>
                                                                        annotations)
        {
            // Each group is ranked by the type of its first entry only, so a color shared by types
            // with different rates takes that first type's rate. OrderByDescending is stable, so
            // groups with equal rates keep the order in which their colors first appeared.
            return annotations
                .OrderByDescending(x => x.First().Type,
                                   Comparer<ScrollBarAnnotationType>.Create((a, b) =>
                                        RateAnnotationTypeForSoringByZOrder(a)
                                            .CompareTo(RateAnnotationTypeForSoringByZOrder(
                                                b))));
        }
    }
}
