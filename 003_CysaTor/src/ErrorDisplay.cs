/*
 * Runs an action and returns Result.Ok, or turns any exception into a failed Result with the
 * exception message. In the failure case it also queues a message box showing the full exception
 * text.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace CysaTor
{
    class ErrorDisplay
    {
        public static Result DisplayExceptions(Action action)
        {
            try
            {
                action();
                return Result.Ok();
            }
            catch (Exception ex)
            {
                // BeginInvoke queues the box instead of blocking, so the caller gets its Result
                // before the box appears.
                Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => MessageBox.Show(ex.ToString())));
                return Result.Fail(ex.Message);
            }
        }
    }
}
