// Plain stand-in for the maker's WPF code editor control (TextEditor): it holds the text source
// and the settings that Veldevik.Editor.Wpf reads, and creates and joins the real parts: its
// SyntaxPaint, a ScrollBarAnnotations initialised with it, and a TextEditorView that draws a
// VisualLine for each display line. Only the members that those parts and the README example call.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Veldevik.Syntax.Lexer;
using SD = System.Drawing;

namespace Veldevik.Editor.Wpf
{
    public interface IEditLineStyle
    {
        LineStyleOptions Options { get; }

        SD.Color ForeColor { get; }

        SD.Color BackColor { get; }

        SD.Color GetForeColor(SD.Color color);

        SD.Color GetBackColor(SD.Color color);
    }

    public class EditLineStyle : IEditLineStyle
    {
        public LineStyleOptions Options { get; set; }

        public SD.Color ForeColor { get; set; } = SD.Color.Empty;

        public SD.Color BackColor { get; set; } = SD.Color.Empty;

        public SD.Color GetForeColor(SD.Color color)
        {
            SD.Color result = (Options & LineStyleOptions.InvertColors) != 0 ? BackColor : ForeColor;
            return result.IsEmpty ? color : result;
        }

        public SD.Color GetBackColor(SD.Color color)
        {
            SD.Color result = (Options & LineStyleOptions.InvertColors) != 0 ? ForeColor : BackColor;
            return result.IsEmpty ? color : result;
        }
    }

    public class TextEditor : UserControl, INotifier
    {
        ITextSource source;
        readonly ScrollBarAnnotations scrollBarAnnotations = new ScrollBarAnnotations();

        public TextEditor()
        {
            FontFamily = new FontFamily("Consolas");
            FontSize = 13;
            Background = Brushes.White;
            Foreground = Brushes.Black;
            LineSeparator = new LineSeparator(this);
            DisplayLines = new DisplayLines(this);
            SyntaxPaint = new SyntaxPaint(this);
            ContentArea = new ContentArea(new TextEditorView(this));
            Scrolling.VScrollBar = new ScrollBar { Orientation = Orientation.Vertical };
            Scrolling.VScrollBar.Scroll += (o, e) => ContentArea.TextView.ScrollTo((int)e.NewValue);

            var panel = new DockPanel();
            DockPanel.SetDock(Scrolling.VScrollBar, Dock.Right);
            panel.Children.Add(Scrolling.VScrollBar);
            panel.Children.Add(ContentArea);
            Content = panel;

            Source = new EditTextSource();
            scrollBarAnnotations.Initialize(this);
            SizeChanged += (o, e) => UpdateViewAndAnnotations();
        }

        public event EventHandler<PropertyChangedEventArgs<ITextSource>> SourceChanged;

        public event EventHandler<ModifyTextDisplayEventArgs> ModifyTextDisplay;

        public ITextSource Source
        {
            get { return source; }
            set
            {
                var oldSource = source;
                oldSource?.RemoveNotifier(this);
                source = value;
                source?.AddNotifier(this);
                SourceChanged?.Invoke(this, new PropertyChangedEventArgs<ITextSource>(oldSource, value));
                UpdateViewAndAnnotations();
            }
        }

        /// <summary>
        /// The text, as lines; setting it replaces the source's lines and tells its notifiers.
        /// </summary>
        public string Text
        {
            get { return string.Join(Environment.NewLine, Source.Lines); }
            set
            {
                Source.Lines.Clear();
                foreach (var line in value.Replace("\r\n", "\n").Split('\n'))
                    Source.Lines.Add(line);
                Source.Notify(NotifyState.CountChanged | NotifyState.Edit);
            }
        }

        public IList<string> Lines => Source.Lines;

        /// <summary>
        /// The caret, as (column, line).
        /// </summary>
        public SD.Point Position { get; set; }

        public IScrollBarAnnotations ScrollBarAnnotations => scrollBarAnnotations;

        public Scrolling Scrolling { get; } = new Scrolling();

        public DisplayLines DisplayLines { get; }

        public ISyntaxPaint SyntaxPaint { get; }

        public ContentArea ContentArea { get; }

        public ILexer Lexer { get; set; }

        public bool ReadOnly { get; set; }

        public Color ReadonlyBackColor { get; set; }

        public Whitespace Whitespace { get; } = new Whitespace();

        public bool WhitespaceVisible => Whitespace.Visible;

        public Braces Braces { get; } = new Braces();

        public LineSeparator LineSeparator { get; }

        public Outlining Outlining { get; } = new Outlining();

        public OutlineRange ActiveOutlineRange { get; set; }

        public HyperText HyperText { get; } = new HyperText();

        public Spelling Spelling { get; } = new Spelling();

        public Selection Selection { get; } = new Selection();

        public IList<IEditLineStyle> LineStyles { get; } = new List<IEditLineStyle>();

        public bool WordWrap { get; set; }

        public bool DrawLineBookmarks { get; set; } = true;

        public bool ContentDividersVisible { get; set; }

        public double LineSpacing { get; set; } = 2;

        public double LineHeight => Math.Ceiling(FontSize * FontFamily.LineSpacing) + LineSpacing;

        public int LinesInHeight => Math.Max(1, (int)(ContentArea.ActualHeight / LineHeight));

        public double WideSpaceWidth => SyntaxPaint.StringWidth(" ");

        public SD.Color SelectionForeColor { get; set; } = SD.Color.White;

        public Color SectionBorderColor { get; set; } = Colors.Navy;

        public Color OutlineSectionTextColor { get; set; } = Colors.Gray;

        public Brush SelectionBrush { get; set; } = Brushes.SteelBlue;

        public Brush InactiveSelectionBrush { get; set; } = Brushes.LightGray;

        public Brush ReferencesBrush { get; set; } = Brushes.LightBlue;

        public Brush SearchResultsBrush { get; set; } = Brushes.Orange;

        public Brush CodeSnippetHighlightBrush { get; set; } = Brushes.LightYellow;

        public Brush LineBookmarksBrush { get; set; } = Brushes.DimGray;

        public Pen ErrorUnderlinePen { get; set; } = new Pen(Brushes.Red, 1);

        public Pen WarningPen { get; set; } = new Pen(Brushes.Green, 1);

        public Pen ContentDividerPen { get; set; } = new Pen(Brushes.LightGray, 1);

        public Pen OutlineSectionBoundsPen { get; set; } = new Pen(Brushes.Gray, 1);

        public void InvokeModifyTextDisplay(ModifyTextDisplayEventArgs e)
        {
            ModifyTextDisplay?.Invoke(this, e);
        }

        /// <summary>
        /// Any change of the source redraws the text; the annotations redraw through their own
        /// notifier.
        /// </summary>
        void INotifier.Notification(object sender, EventArgs e)
        {
            UpdateView();
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // The measured character widths belong to the old font.
            if (e.Property == FontFamilyProperty && SyntaxPaint != null)
            {
                ((SyntaxPaint)SyntaxPaint).OnFontFamilyChanged();
                UpdateViewAndAnnotations();
            }
        }

        void UpdateView()
        {
            Scrolling.VScrollBar.Maximum = Math.Max(0, Lines.Count - 1);
            Scrolling.VScrollBar.ViewportSize = LinesInHeight;
            ContentArea.TextView.Rebuild();
        }

        /// <summary>
        /// Also redraws the annotations, whose line slots follow the view's size and line height.
        /// </summary>
        void UpdateViewAndAnnotations()
        {
            UpdateView();
            scrollBarAnnotations.Invalidate();
        }
    }
}
