/*
 * Opens a window on its own STA thread, which runs its own dispatcher loop. The thread is a
 * background thread, so it does not keep the process alive. Closing the window shuts down that
 * dispatcher, which ends Dispatcher.Run and then the thread.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace CysaTor
{
    class UiThreadStarter
    {
        private readonly Func<Window> windowFactory;

        public UiThreadStarter(Func<Window> windowFactory)
        {
            this.windowFactory = windowFactory ?? throw new ArgumentNullException(nameof(windowFactory));
        }

        public void ShowWindowInNewThread()
        {
            var debuggerThread = new Thread(ThreadStartingPoint);
            // WPF windows must be created on an STA thread.
            debuggerThread.SetApartmentState(ApartmentState.STA);
            debuggerThread.IsBackground = true;
            debuggerThread.Start();
        }

        private void ThreadStartingPoint()
        {
            // The factory runs on the new thread, so the window belongs to that thread's
            // dispatcher.
            var window = windowFactory();
            window.Closed += (o, e) => window.Dispatcher.BeginInvokeShutdown(DispatcherPriority.ContextIdle);
            window.Show();
            Dispatcher.Run();
        }
    }
}
