/*
 * Connects the canvas loop to the script held by a Scripter. Each update and render goes to
 * scripter.Script only while the adapter is Enabled, the scripter is started, and no earlier call
 * has failed. ErrorDisplay catches a failure and shows it, and the flag it sets stops all later
 * forwarding for this adapter, since nothing here clears it.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace CysaTor
{
    class CanvasScriptAdapter : AnimatedCanvas.ISite
    {
        private readonly Scripter scripter;
        private readonly Action onUpdate;
        /// <summary>
        /// Set by the first script exception in either OnRender or OnUpdate.
        /// </summary>
        private bool haltedOnError;

        public bool Enabled { get; set; }

        public CanvasScriptAdapter(Scripter scripter, Action onUpdate)
        {
            this.scripter = scripter ?? throw new ArgumentNullException(nameof(scripter));
            this.onUpdate = onUpdate ?? throw new ArgumentNullException(nameof(onUpdate));
        }

        public void OnRender(Rect bounds, DrawingContext drawingContext)
        {
            Dispatcher.CurrentDispatcher.Invoke(() =>
            {
                if (haltedOnError || !Enabled)
                {
                    return;
                }
                if (scripter.IsStarted)
                {
                    haltedOnError = ErrorDisplay.DisplayExceptions(() =>
                    {
                        scripter.Script.OnRender(bounds, drawingContext);
                    }).IsFailure;
                }
            });
        }

        public void OnUpdate(TimeSpan timeSinceLastUpdate)
        {
            Dispatcher.CurrentDispatcher.Invoke(() =>
            {
                if (haltedOnError || !Enabled)
                {
                    return;
                }
                if (scripter.IsStarted)
                {
                    haltedOnError = ErrorDisplay.DisplayExceptions(() =>
                    {
                        scripter.Script.OnUpdate(timeSinceLastUpdate);
                    }).IsFailure;
                    // Runs even when the script update threw, because ErrorDisplay turns the
                    // exception into a Result rather than rethrowing it.
                    onUpdate();
                }
            });
        }
    }
}
