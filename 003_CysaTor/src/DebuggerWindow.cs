/*
 * Builds a small WPF window of status text, command buttons and a line box, all tied to one
 * Debugger made with this window's dispatcher. Each button, and the attach on Loaded, goes through
 * Run, which awaits the command and shows any failure in a message box instead of letting it
 * escape the async void method. The Debugger reports stops and resumes through OnStopped and
 * OnResumed, which only set the status text.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace CysaTor
{
    /// <summary>
    /// The debugger's window, on a thread of its own so that it answers while the script's thread
    /// is stopped. It is the Debugger's site, called on this window's dispatcher.
    /// </summary>
    class DebuggerWindow : Window, Debugger.ISite
    {
        readonly Debugger debugger;
        readonly string scriptFileName;
        readonly TextBlock status = new TextBlock { Margin = new Thickness(4), Text = "Attaching..." };
        readonly TextBox breakpointLine = new TextBox { Width = 50, Margin = new Thickness(4) };

        public DebuggerWindow(string scriptFileName, int debugPort)
        {
            this.scriptFileName = scriptFileName;
            debugger = new Debugger(scriptFileName, this, Dispatcher, false);
            Title = "CysaTor debugger - " + scriptFileName;
            SizeToContent = SizeToContent.WidthAndHeight;

            var buttons = new WrapPanel();
            buttons.Children.Add(CreateButton("Continue", () => debugger.Resume()));
            buttons.Children.Add(CreateButton("Break", () => debugger.Break()));
            buttons.Children.Add(CreateButton("Step over", () => debugger.StepOver()));
            buttons.Children.Add(CreateButton("Step into", () => debugger.StepInto()));
            buttons.Children.Add(breakpointLine);
            // The box's text is parsed when the button is clicked; text that is not a whole number
            // makes int.Parse throw, and Run shows the message.
            buttons.Children.Add(CreateButton("Add breakpoint", () => debugger.AddBreakpoint(new Breakpoint(scriptFileName, int.Parse(breakpointLine.Text)))));
            buttons.Children.Add(CreateButton("Evaluate", () =>
            {
                // ShowDialog blocks this window's thread until the dialog closes, so the command
                // then returns an already completed task.
                new EvaluateWindow(debugger, null) { Owner = this }.ShowDialog();
                return Task.CompletedTask;
            }));

            var panel = new StackPanel();
            panel.Children.Add(status);
            panel.Children.Add(buttons);
            Content = panel;

            // Attaching waits for Loaded, so the window is shown before the connection to the
            // debug port is made; the status changes to Running only when Attach succeeds.
            Loaded += (o, e) => Run(async () =>
            {
                await debugger.Attach(debugPort, false);
                status.Text = "Running";
            });
        }

        Button CreateButton(string text, Func<Task> command)
        {
            var button = new Button { Content = text, Margin = new Thickness(4), Padding = new Thickness(8, 2, 8, 2) };
            button.Click += (o, e) => Run(command);
            return button;
        }

        async void Run(Func<Task> command)
        {
            try
            {
                await command();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Title);
            }
        }

        public void OnStopped(ExecutionPosition executionPosition)
        {
            status.Text = $"Stopped at {scriptFileName}, line {executionPosition.Line}";
        }

        public void OnResumed()
        {
            status.Text = "Running";
        }
    }
}
