using System;
using System.IO;
using System.Windows;
using System.Windows.Media;

namespace CysaTor
{
    /// <summary>
    /// CysaTor [script file] [debug port]: runs the script on an animated canvas; with a debug port
    /// the script runs with V8 debugging and a debugger window opens on its own thread.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length < 1 || args.Length > 2)
            {
                MessageBox.Show("Usage: CysaTor <script file> [debug port]", "CysaTor");
                return;
            }

            string scriptFile = Path.GetFullPath(args[0]);
            int? debugPort = args.Length > 1 ? int.Parse(args[1]) : (int?)null;

            var application = new Application();
            var scripter = new Scripter();
            // The WPF drawing types the script creates; the drawing context and bounds reach it
            // through OnRender.
            scripter.Start(scriptFile, new[] { typeof(Brushes), typeof(Point), typeof(Pen) }, debugPort);

            var canvas = new AnimatedCanvas();
            canvas.Site = new CanvasScriptAdapter(scripter, canvas.InvalidateVisual) { Enabled = true };
            var window = new Window
            {
                Title = "CysaTor - " + Path.GetFileName(scriptFile),
                Width = 800,
                Height = 600,
                Content = canvas,
            };

            if (debugPort != null)
            {
                new UiThreadStarter(() => new DebuggerWindow(Path.GetFileName(scriptFile), debugPort.Value))
                    .ShowWindowInNewThread();
            }

            canvas.Start();
            application.Run(window);
            scripter.Stop();
        }
    }
}
