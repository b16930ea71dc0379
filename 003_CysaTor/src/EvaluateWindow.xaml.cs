/*
 * A dialog that sends an expression to the Debugger and shows either the returned value or a
 * message box with the error. When opened with an expression, it fills the text box, selects the
 * text and evaluates it at once. The evaluating flag and the text together decide whether the
 * Evaluate button is enabled. This keeps the button from starting a second evaluation while one is
 * awaited, and keeps blank text from being sent.
 */
using Veldevik.Common.Wpf;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace CysaTor
{
    partial class EvaluateWindow : Window
    {
        private readonly Debugger debugger;
        private readonly string initialExpression;
        private bool evaluating;

        public EvaluateWindow(Debugger debugger, string expression)
        {
            this.debugger = debugger ?? throw new ArgumentNullException(nameof(debugger));
            this.initialExpression = expression;
            InitializeComponent();
            UpdateButtons();
        }

        protected override async void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            WindowHelper.HideMinimizeAndMaximizeButtons(this);
            WindowHelper.RemoveIcon(this);

            ExpressionTextBox.Text = initialExpression;
            ExpressionTextBox.Focus();
            ExpressionTextBox.SelectAll();

            // With a null initial expression the box stays empty and nothing is evaluated until
            // the button is used.
            if (initialExpression != null)
            {
                await Evaluate();
            }
        }

        private async void EvaluateButton_Click(object sender, RoutedEventArgs e)
        {
            await Evaluate();
        }

        private async Task Evaluate()
        {
            // Cleared first, so no earlier value stays on screen while the new evaluation is
            // awaited.
            ResultTextBox.Text = null;
            evaluating = true;
            UpdateButtons();
            var result = await debugger.EvaluateExpression(ExpressionTextBox.Text);
            // The error takes precedence over the value. A result with neither leaves the result
            // box empty.
            if (result.ErrorMessage != null)
                MessageBox.Show(result.ErrorMessage);
            else if (result.Value != null)
                ResultTextBox.Text = result.Value;
            evaluating = false;
            UpdateButtons();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ExpressionTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateButtons();
        }

        private void UpdateButtons()
        {
            // Whitespace-only text counts as empty, so "  " keeps the button disabled.
            EvaluateButton.IsEnabled = !string.IsNullOrWhiteSpace(ExpressionTextBox.Text) && !evaluating;
        }
    }
}
