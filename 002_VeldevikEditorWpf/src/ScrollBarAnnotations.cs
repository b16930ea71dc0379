/*
 * Turns the editor's annotation records into paint data for its vertical scroll bar and tells a
 * painter when to redraw. Initialize creates a painter and passes it this object as the site it
 * pulls paint data from. It then creates a source and passes it OnAnnotationsChanged as the change
 * callback. When the painter asks for data, the source's annotations, filtered by the enabled
 * kinds, are matched to per-type appearances from a lazily built dictionary, and annotations
 * supplied by CustomAnnotationsRequested handlers are appended. Changing the enabled kinds or an
 * appearance, and any source change notification while enabled, ends in Invalidate, which forwards
 * to the painter's redraw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Veldevik.Common;
using Veldevik.Common.UI;
using Veldevik.Common.Wpf;

namespace Veldevik.Editor.Wpf
{
    /// <summary>
    /// Represents default logic of editor's scroll bar annotations.
    /// </summary>
    public class ScrollBarAnnotations : IScrollBarAnnotations, IScrollBarAnnotationsPainterSite, IDisposable
    {
        /// <summary>
        /// Annotation type and appearance dictionary.
        /// </summary>
        IDictionary<ScrollBarAnnotationType, ScrollBarAnnotationTypeAppearance> annotationAppearance;

        /// <summary>
        /// Whether object is disposed.
        /// </summary>
        bool disposed = false;

        /// <summary>
        /// Editor.
        /// </summary>
        TextEditor editor;

        /// <summary>
        /// Annotation kind to display.
        /// </summary>
        ScrollBarAnnotationKinds enabledAnnotationKinds = ScrollBarAnnotationKinds.All;

        /// <summary>
        /// Painter.
        /// </summary>
        IScrollBarAnnotationsPainter painter;

        /// <summary>
        /// Annotation source.
        /// </summary>
        IScrollBarAnnotationsSource source;

        /// <summary>
        /// Occurs when custom annotations are requested.
        /// </summary>
        public event EventHandler<ScrollBarCustomAnnotationsEventArgs>
            CustomAnnotationsRequested;

        /// <inheritdoc />
        public bool Enabled
        {
            get
            {
                // Before Initialize and after Dispose the editor is null, so annotations count as
                // disabled and GetAnnotationsPaintData returns nothing.
                if (editor == null)
                    return false;

                // The options are read from the editor on every access, not cached here.
                ScrollingOptions options = editor.Scrolling.Options;

                // Both conditions must hold: the annotation option on and the system scroll bars
                // option off. With system scroll bars set, annotations stay disabled even when
                // requested.
                return options.HasFlag(ScrollingOptions.VerticalScrollBarAnnotations)
                    && !options.HasFlag(ScrollingOptions.SystemScrollbars);
            }
        }

        /// <inheritdoc />
        public ScrollBarAnnotationKinds EnabledAnnotationKinds
        {
            get
            {
                return enabledAnnotationKinds;
            }

            set
            {
                // Assigning the current value returns early, so no redraw is requested.
                if (enabledAnnotationKinds == value)
                    return;

                enabledAnnotationKinds = value;

                // Redraw so the painter pulls data filtered by the new kinds.
                Invalidate();
            }
        }

        /// <summary>
        /// Annotation type and appearance dictionary getter/setter.
        /// </summary>
        IDictionary<ScrollBarAnnotationType, ScrollBarAnnotationTypeAppearance> AnnotationAppearance
        {
            get
            {
                // Built on first access, including the first SetAnnotationTypeAppearance call, so
                // a custom appearance replaces one default entry rather than starting from an
                // empty table.
                if (annotationAppearance == null)
                    annotationAppearance = GetDefaultAnnotationAppearance();
                return annotationAppearance;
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
        /// Returns paining data of the annotations to display in the scroll bar.
        /// </summary>
        /// <returns>Paining data for annotations.</returns>
        IEnumerable<ScrollBarAnnotationPaintData>
            IScrollBarAnnotationsPainterSite.GetAnnotationsPaintData()
        {
            // Checked on every request, so toggling the scrolling options takes effect on the next
            // paint without any extra notification.
            if (!Enabled)
                return Enumerable.Empty<ScrollBarAnnotationPaintData>();

            // The Select mapping runs only when the caller enumerates the result. The custom
            // annotations are requested right away, because GetCustomAnnotationsPaintData is
            // called to build the Concat argument. Custom entries always follow the source's
            // entries.
            return source.GetAnnotations(EnabledAnnotationKinds)
                .Select(GetAnnotationPaintData)
                .Concat(GetCustomAnnotationsPaintData());
        }

        /// <summary>
        /// Gets appearance of the annotation type.
        /// </summary>
        /// <param name="type">Annotation type.</param>
        /// <returns>Appearance for the annotation type.</returns>
        public ScrollBarAnnotationTypeAppearance
            GetAnnotationTypeAppearance(ScrollBarAnnotationType type)
        {
            // The table is a Dictionary built by GetDefaultAnnotationAppearance, so a type without
            // an entry throws KeyNotFoundException.
            return AnnotationAppearance[type];
        }

        /// <inheritdoc />
        public virtual void Initialize(TextEditor editor)
        {
            // Stored first, so Enabled can read the editor's options as soon as the painter or
            // source calls back.
            this.editor = editor;

            painter = CreatePainter();
            // The painter gets this object as its site and calls back into GetAnnotationsPaintData
            // when it paints.
            painter.Initialize(editor, this);

            source = CreateSource();
            // OnAnnotationsChanged is the callback the source uses to report that its annotations
            // changed.
            source.Initialize(editor, OnAnnotationsChanged);
        }

        /// <inheritdoc />
        public void Invalidate()
        {
            // The painter exists only after Initialize, so calls made earlier do nothing.
            if (painter != null)
                painter.RedrawAnnotations();
        }

        /// <inheritdoc />
        public void SetAnnotationTypeAppearance(
            ScrollBarAnnotationType type,
            ScrollBarAnnotationTypeAppearance appearance)
        {
            // The indexer adds an entry for a type that has none and replaces an existing one.
            AnnotationAppearance[type] = appearance;
            Invalidate();
        }

        /// <summary>
        /// Creates scroll bar annotation source.
        /// </summary>
        /// <returns>Scroll bar annotation source.</returns>
        protected virtual ScrollBarAnnotationsSource CreateSource()
        {
            // Override to supply another source; Initialize calls this after the painter is set
            // up.
            return new ScrollBarAnnotationsSource();
        }

        /// <summary>
        /// Creates painter.
        /// </summary>
        /// <returns>Painter.</returns>
        protected virtual IScrollBarAnnotationsPainter CreatePainter()
        {
            // The returned painter is initialized with this object as its site.
            return new ScrollBarAnnotationsPainter();
        }

        /// <summary>
        /// Frees object resources.
        /// </summary>
        /// <param name="disposing">True if disposing object.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls do nothing after the first.
            if (disposed)
                return;

            if (disposing)
            {
                // Clearing the editor makes Enabled return false, so later paint requests get no
                // annotations.
                editor = null;

                Utilities.Dispose<IScrollBarAnnotationsSource>(ref source);
                Utilities.Dispose<IScrollBarAnnotationsPainter>(ref painter);
            }

            disposed = true;
        }

        /// <summary>
        /// Gets annotation paint data for the specified annotation.
        /// </summary>
        /// <param name="annotation">Annotation.</param>
        /// <returns>Annotation paint data.</returns>
        protected virtual ScrollBarAnnotationPaintData GetAnnotationPaintData(
            ScrollBarAnnotation annotation)
        {
            // Everything visual (alignments, color, height) comes from the appearance of the
            // annotation's type.
            ScrollBarAnnotationTypeAppearance appearance
                                            = AnnotationAppearance[annotation.Type];
            // Only the type and line number are taken from the annotation; the painter turns the
            // line number into a vertical position.
            return new ScrollBarAnnotationPaintData(annotation.Type,
                                                   annotation.TextLineNumber,
                                                   appearance.HorizontalAlignment,
                                                   appearance.VerticalAlignment,
                                                   appearance.Color,
                                                   appearance.Height);
        }

        /// <summary>
        /// Gets paint data for custom annotations.
        /// </summary>
        /// <returns>Paint data for custom annotations.</returns>
        protected virtual IEnumerable<ScrollBarAnnotationPaintData>
            GetCustomAnnotationsPaintData()
        {
            IEnumerable<ScrollBarAnnotationPaintData> customAnnotations
                = Enumerable.Empty<ScrollBarAnnotationPaintData>();

            // Custom annotations are skipped, and the event is not raised, unless the Custom flag
            // is among the enabled kinds.
            if ((EnabledAnnotationKinds & ScrollBarAnnotationKinds.Custom) == 0)
            {
                return customAnnotations;
            }

            // A new arguments object is created for each request, so nothing set by handlers
            // carries over to the next paint.
            var args = new ScrollBarCustomAnnotationsEventArgs();

            CustomAnnotationsRequested?.Invoke(this, args);

            // If Annotations is still null, for example with no subscribers, an empty sequence is
            // returned so Concat never receives null.
            return args.Annotations ?? customAnnotations;
        }

        /// <summary>
        /// Handler for the annotations change.
        /// </summary>
        protected virtual void OnAnnotationsChanged()
        {
            // Change notifications while disabled cause no redraw; the painter pulls current data
            // whenever it paints again.
            if (!Enabled)
                return;
            Invalidate();
        }

        /// <summary>
        /// Returns default annotation type and appearance dictionary.
        /// </summary>
        /// <returns>Default annotation type and appearance dictionary.</returns>
        IDictionary<ScrollBarAnnotationType, ScrollBarAnnotationTypeAppearance>
            GetDefaultAnnotationAppearance()
        {
            // All nine types have height 6 except CursorPosition at 2, which also spans the full
            // bar width. The two change types stretch vertically in the left lane, syntax errors
            // and warnings sit in the right lane, and the rest are centered. Custom and SyntaxInfo
            // use the same color value, so the painter, which groups by color, fills them as one
            // group.
            return new Dictionary<ScrollBarAnnotationType,
                                    ScrollBarAnnotationTypeAppearance>
            {
                {
                    ScrollBarAnnotationType.UnsavedChange,
                    new ScrollBarAnnotationTypeAppearance(
                        ScrollBarAnnotationHorizontalAlignment.Left,
                        ScrollBarAnnotationVerticalAlignment.Stretch,
                        ColorHelper.FromRgb(0xFFEE62),
                        6)
                },
                {
                    ScrollBarAnnotationType.SavedChange,
                    new ScrollBarAnnotationTypeAppearance(
                        ScrollBarAnnotationHorizontalAlignment.Left,
                        ScrollBarAnnotationVerticalAlignment.Stretch,
                        ColorHelper.FromRgb(0x6CE26C),
                        6)
                },
                {
                    ScrollBarAnnotationType.Bookmark,
                    new ScrollBarAnnotationTypeAppearance(
                        ScrollBarAnnotationHorizontalAlignment.Center,
                        ScrollBarAnnotationVerticalAlignment.Center,
                        ColorHelper.FromRgb(0x404040),
                        6)
                },
                {
                    ScrollBarAnnotationType.Custom,
                    new ScrollBarAnnotationTypeAppearance(
                        ScrollBarAnnotationHorizontalAlignment.Center,
                        ScrollBarAnnotationVerticalAlignment.Center,
                        ColorHelper.FromRgb(0xA5A5A5),
                        6)
                },
                {
                    ScrollBarAnnotationType.SearchResult,
                    new ScrollBarAnnotationTypeAppearance(
                        ScrollBarAnnotationHorizontalAlignment.Center,
                        ScrollBarAnnotationVerticalAlignment.Center,
                        ColorHelper.FromRgb(0xF4A721),
                        6)
                },
                {
                    ScrollBarAnnotationType.SyntaxError,
                    new ScrollBarAnnotationTypeAppearance(
                        ScrollBarAnnotationHorizontalAlignment.Right,
                        ScrollBarAnnotationVerticalAlignment.Center,
                        System.Windows.Media.Colors.Red,
                        6)
                },
                {
                    ScrollBarAnnotationType.SyntaxWarning,
                    new ScrollBarAnnotationTypeAppearance(
                        ScrollBarAnnotationHorizontalAlignment.Right,
                        ScrollBarAnnotationVerticalAlignment.Center,
                        ColorHelper.FromRgb(0x008000),
                        6)
                },
                {
                    ScrollBarAnnotationType.SyntaxInfo,
                    new ScrollBarAnnotationTypeAppearance(
                        ScrollBarAnnotationHorizontalAlignment.Center,
                        ScrollBarAnnotationVerticalAlignment.Center,
                        ColorHelper.FromRgb(0xA5A5A5),
                        6)
                },
                {
                    ScrollBarAnnotationType.CursorPosition,
                    new ScrollBarAnnotationTypeAppearance(
                        ScrollBarAnnotationHorizontalAlignment.Stretch,
                        ScrollBarAnnotationVerticalAlignment.Center,
                        ColorHelper.FromRgb(0x0000CD),
                        2)
                }
            };
        }
    }
}
