using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;

namespace Veldevik.Editor.Wpf
{
    /// <summary>
    /// Puts on each scroll bar, once, an adorner that has the painter paint the annotations over
    /// the bar's track.
    /// </summary>
    public class ScrollBarAnnotationsAdornerManager
    {
        readonly IScrollBarAnnotationsPainter painter;
        readonly HashSet<ScrollBar> adornedScrollBars = new HashSet<ScrollBar>();

        public ScrollBarAnnotationsAdornerManager(IScrollBarAnnotationsPainter painter)
        {
            this.painter = painter;
        }

        /// <summary>
        /// Returns the adorner layer above the scroll bar, with the annotations adorner added the
        /// first time; null when the scroll bar has no adorner layer.
        /// </summary>
        public AdornerLayer GetOrCreateAdornerLayer(ScrollBar scrollBar)
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(scrollBar);
            if (layer != null && adornedScrollBars.Add(scrollBar))
                layer.Add(new ScrollBarAnnotationsAdorner(scrollBar, painter));
            return layer;
        }

        class ScrollBarAnnotationsAdorner : Adorner
        {
            readonly ScrollBar scrollBar;
            readonly IScrollBarAnnotationsPainter painter;

            public ScrollBarAnnotationsAdorner(ScrollBar scrollBar, IScrollBarAnnotationsPainter painter)
                : base(scrollBar)
            {
                this.scrollBar = scrollBar;
                this.painter = painter;
                IsHitTestVisible = false;
            }

            protected override void OnRender(DrawingContext drawingContext)
            {
                // The track lies between the arrow buttons; without one the whole bar is used.
                Track track = scrollBar.Track;
                Rect trackRect = track != null
                    ? new Rect(track.TranslatePoint(new Point(0, 0), scrollBar), new Size(track.ActualWidth, track.ActualHeight))
                    : new Rect(0, 0, scrollBar.ActualWidth, scrollBar.ActualHeight);
                painter.Paint(drawingContext, trackRect);
            }
        }
    }
}
