/*
 * Supplies a text editor's scrollbar with line markers for errors, the cursor, bookmarks, changed
 * lines and search results, all read from the editor's current text source. Initialize must run
 * first: it stores the editor and a change callback, and registers this object as a notifier on
 * the current source. When the editor swaps sources, the registration moves from the old source to
 * the new one. Notification filters incoming events and calls the callback when the source state
 * carries a relevant flag. GetAnnotations then reads the markers lazily, and Dispose undoes both
 * registrations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Veldevik.Common;
using Veldevik.Syntax;

namespace Veldevik.Editor.Wpf
{
    /// <summary>
    /// Represents some source of annotations for scrollbar used in text editor.
    /// </summary>
    public class ScrollBarAnnotationsSource : IScrollBarAnnotationsSource, IDisposable, INotifier
    {
        /// <summary>
        /// Makes Dispose idempotent, so a second call does not try to unregister again.
        /// </summary>
        private bool disposed = false;
        /// <summary>
        /// Callback given to Initialize and invoked at most once per relevant notification.
        /// </summary>
        private Action annotationsChangedAction;
        private TextEditor edit;

        /// <inheritdoc />
        public void Dispose()
        {
            Dispose(true);
        }

        /// <inheritdoc />
        public IEnumerable<ScrollBarAnnotation> GetAnnotations(
            ScrollBarAnnotationKinds kinds)
        {
            // Maps each single annotation kind to the method that reads it from the source; kinds
            // without an entry contribute nothing.
            var getters = new Dictionary<ScrollBarAnnotationKinds,
                Func<IEnumerable<ScrollBarAnnotation>>>
            {
                { ScrollBarAnnotationKinds.Error, GetErrors },
                { ScrollBarAnnotationKinds.CursorPosition, GetCursorPosition },
                { ScrollBarAnnotationKinds.Bookmark, GetBookmarks },
                { ScrollBarAnnotationKinds.Change, GetChanges },
                { ScrollBarAnnotationKinds.SearchResult, GetSearchResults },
            };

            // Enum.GetValues returns the values sorted by numeric value, so the output groups
            // annotations in that order rather than the order of the getters table.
            var values = Enum.GetValues(typeof(ScrollBarAnnotationKinds)).
                Cast<ScrollBarAnnotationKinds>();

            // Keeps each declared value that shares a bit with the requested flags; a zero value
            // never passes. For example, Error | Bookmark selects exactly those two kinds.
            var wantedKinds = values.Where(x => (kinds & x) != 0);

            // The result is deferred: the getters run, and read the source, only when the caller
            // enumerates it, so a stale sequence reflects the source at enumeration time.
            return wantedKinds.Select(x =>
            {
                if (getters.TryGetValue(x, out var getter))
                    return getter();

                return Enumerable.Empty<ScrollBarAnnotation>();
            }).SelectMany(x => x);
        }

        /// <inheritdoc />
        public void Initialize(TextEditor edit, Action annotationsChangedAction)
        {
            // Both arguments are checked before any state changes, so a failed call leaves the
            // object unregistered.
            Check.NonNull(edit, nameof(edit));
            Check.NonNull(annotationsChangedAction, nameof(annotationsChangedAction));

            this.edit = edit;
            this.annotationsChangedAction = annotationsChangedAction;
            edit.SourceChanged += Edit_SourceChanged;

            // The editor may not have a source yet; Edit_SourceChanged registers with one when it
            // arrives.
            if (edit.Source != null)
                edit.Source.AddNotifier(this);
        }

        /// <inheritdoc />
        public void Notification(object? sender, EventArgs? e)
        {
            if (!ShouldHandleNotification(sender, e))
                return;

            var notifyStatesOfInterest = new[]
            {
                NotifyState.PositionChanged,
                NotifyState.CountChanged,
                NotifyState.BlockChanged,
                NotifyState.BookMarkChanged,
                NotifyState.Undo,
                NotifyState.Edit,
                NotifyState.Modified,
                NotifyState.ModifiedChanged,
                NotifyState.FirstSearchChanged,
                NotifyState.TextParsed,
                NotifyState.StringsChanged,
                NotifyState.ScrollingOptionsChanged,
                NotifyState.ScrollingOriginChanged,
                NotifyState.TextLineChanged,
            };

            // The state flags of the editor's current source decide whether anything relevant
            // changed.
            var notifyState = edit.Source!.State;

            foreach (var state in notifyStatesOfInterest)
            {
                // Any single matching flag is enough; the break stops the callback from firing
                // more than once for one notification.
                if ((notifyState & state) != 0)
                {
                    annotationsChangedAction();
                    break;
                }
            }
        }

        /// <summary>
        /// Do some discretionary checks before handling an event to speed up processing.
        /// Returns false if processing can be skipped.
        /// </summary>
        protected virtual bool ShouldHandleNotification(object? sender, EventArgs? e)
        {
            // Notifications from anything that is not a text source are dropped.
            if (!(sender is ITextSource source))
                return false; // ignore.

            // A source that is no longer the editor's current one may still notify; its events are
            // ignored.
            if (this.edit != null && source != this.edit.Source)
                return false; // ignore.

            if (e is PositionChangedEventArgs)
                return false; // Usually is fast operation. Ignore.

            if (e is BlockDeletingEventArgs)
                return false; // Usually is fast operation. Ignore.

            if (e is CodeCompletionArgs)
                return false; // Usually is fast operation. Ignore.

            return true;
        }

        /// <summary>
        /// Override this to dispose resources. Base function must be called
        /// when it is overridden.
        /// </summary>
        /// <param name="disposing">Should be true.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls return here without touching the editor.
            if (disposed)
                return;

            if (disposing)
            {
                // Unsubscribe from events in managed code.
                if (edit != null)
                {
                    // Unregisters from whichever source is current now, which Edit_SourceChanged
                    // kept in step with the editor.
                    if (edit.Source != null)
                        edit.Source.RemoveNotifier(this);

                    edit.SourceChanged -= Edit_SourceChanged;
                }
            }

            disposed = true;
        }

        private void Edit_SourceChanged(
            object? sender,
            PropertyChangedEventArgs<ITextSource> e)
        {
            // Moving the registration keeps exactly one source notifying this object as the
            // editor's source changes.
            if (e.OldValue != null)
                e.OldValue.RemoveNotifier(this);

            if (e.NewValue != null)
                e.NewValue.AddNotifier(this);
        }

        private IEnumerable<ScrollBarAnnotation> GetBookmarks()
        {
            return edit.Source!.BookMarks.
                Select(x => new ScrollBarAnnotation(
                    ScrollBarAnnotationType.Bookmark,
                    x.Line));
        }

        private IEnumerable<ScrollBarAnnotation> GetChanges()
        {
            return edit.Source!.ModifiedLines.Select(x =>
            {
                // A modified line is marked as saved or unsaved by its Saved flag; its Index
                // becomes the marker line.
                var type = x.Saved ?
                    ScrollBarAnnotationType.SavedChange :
                    ScrollBarAnnotationType.UnsavedChange;

                return new ScrollBarAnnotation(type, x.Index);
            });
        }

        private IEnumerable<ScrollBarAnnotation> GetCursorPosition()
        {
            // Yields exactly one marker on the cursor's Y line, computed when enumerated.
            yield return new ScrollBarAnnotation(
                ScrollBarAnnotationType.CursorPosition,
                edit.Position!.Y);
        }

        private IEnumerable<ScrollBarAnnotation> GetErrors()
        {
            // Hints are removed before mapping because GetErrorAnnotationType has no case for them
            // and would throw.
            return edit.Source!.SyntaxErrors.
                Where(x => x.ErrorType != SyntaxErrorType.Hint).
                Select(x => new ScrollBarAnnotation(
                    GetErrorAnnotationType(x.ErrorType),
                    x.Position.Y));
        }

        private ScrollBarAnnotationType GetErrorAnnotationType(
            SyntaxErrorType errorType)
        {
            switch (errorType)
            {
                case SyntaxErrorType.Error: return ScrollBarAnnotationType.SyntaxError;
                case SyntaxErrorType.Warning: return ScrollBarAnnotationType.SyntaxWarning;
                case SyntaxErrorType.Info: return ScrollBarAnnotationType.SyntaxInfo;
            }

            // Any error type without a case above ends here as an exception, not a default marker.
            throw Check.GetEnumValueNotSupportedException(errorType);
        }

        private IEnumerable<ScrollBarAnnotation> GetSearchResults()
        {
            // Each search match is marked on the line where it starts, even if it spans several
            // lines.
            return edit.Source!.SearchResults.
                Select(x => new ScrollBarAnnotation(
                    ScrollBarAnnotationType.SearchResult,
                    x.StartPoint.Y));
        }
    }
}
