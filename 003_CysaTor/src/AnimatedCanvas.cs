/*
 * Runs a frame loop for a WPF control and hands each update and render to a single ISite. Setting
 * Site creates a stopped DispatcherTimer on the current dispatcher that ticks about 60 times a
 * second. Start and Stop switch that timer together with a stopwatch, and each tick passes the
 * time since the previous tick, or since Start, to the site. Start, Stop and IsStarted all use the
 * timer, so Site must be set before any of them is called.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace CysaTor
{
    class AnimatedCanvas : Control
    {
        private ISite? site;
        private DispatcherTimer? updateTimer;
        public ISite? Site
        {
            get
            {
                return site;
            }
            set
            {
                // The site can be set only once, so a second assignment throws and the timer is
                // created exactly once.
                if (site != null) throw new Exception();
                if (value == null) throw new ArgumentNullException(nameof(value));
                site = value;
                InitializeUpdateTimer();
            }
        }

        public void Start() { updateTimer.Start(); timeSinceLastUpdateStopwatch.Start(); }

        // The stopwatch stops with the timer, so the time stopped is not reported as elapsed.
        public void Stop() { updateTimer.Stop(); timeSinceLastUpdateStopwatch.Stop(); }

        public bool IsStarted => updateTimer.IsEnabled;

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Nothing is drawn until Site is set. The bounds start at the origin, so a 300×200
            // control passes Rect(0, 0, 300, 200).
            if (site != null)
                site.OnRender(new Rect(0, 0, this.ActualWidth, this.ActualHeight), drawingContext);
        }

        private void InitializeUpdateTimer()
        {
            // One sixtieth of a second is about 16.7 ms. Background priority places these ticks
            // below input and layout work in the dispatcher queue.
            updateTimer = new DispatcherTimer(
                TimeSpan.FromSeconds(1.0 / 60.0),
                DispatcherPriority.Background,
                OnUpdate,
                Dispatcher.CurrentDispatcher);

            // A DispatcherTimer built with a callback starts at once, so it is stopped here until
            // Start is called.
            updateTimer.Stop();
        }

        private void OnUpdate(object sender, EventArgs e)
        {
            // The first tick reports the time since Start, because the stopwatch runs only while
            // the canvas is started and is restarted after each tick.
            var timeSinceLastUpdate = timeSinceLastUpdateStopwatch.Elapsed;
            site.OnUpdate(timeSinceLastUpdate);
            timeSinceLastUpdateStopwatch.Restart();
        }

        private readonly Stopwatch timeSinceLastUpdateStopwatch = new Stopwatch();

        public interface ISite
        {
            void OnUpdate(TimeSpan timeSinceLastUpdate);
            void OnRender(Rect bounds, DrawingContext drawingContext);
        }
    }
}
