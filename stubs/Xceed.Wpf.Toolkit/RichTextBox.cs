// Stand-in for Xceed.Wpf.Toolkit.RichTextBox (WPF's RichTextBox with a bindable Text kept in step through an ITextFormatter).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// Text mirrors the Document through <see cref="TextFormatter"/>: setting Text rewrites the
    /// document, and edits to the document update Text.
    /// </summary>
    public class RichTextBox : System.Windows.Controls.RichTextBox
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            nameof(Text), typeof(string), typeof(RichTextBox),
            new FrameworkPropertyMetadata(
                string.Empty,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnTextPropertyChanged,
                null,
                true,
                UpdateSourceTrigger.LostFocus));

        private ITextFormatter textFormatter = new PlainTextFormatter();

        // Set while this control writes one side from the other, so the change does not echo back.
        private bool syncing;

        public RichTextBox() { }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// The converter between Document and Text; a plain-text one unless set.
        /// </summary>
        public ITextFormatter TextFormatter
        {
            get => textFormatter;
            set
            {
                if (ReferenceEquals(textFormatter, value))
                {
                    return;
                }
                textFormatter = value ?? new PlainTextFormatter();

                // The same Text is shown again through the new formatter.
                if (!string.IsNullOrEmpty(Text))
                {
                    WriteDocument(Text);
                }
            }
        }

        private static void OnTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RichTextBox)d).WriteDocument((string)e.NewValue);
        }

        private void WriteDocument(string text)
        {
            if (syncing || Document == null)
            {
                return;
            }
            syncing = true;
            try
            {
                TextFormatter.SetText(Document, text ?? string.Empty);
            }
            finally
            {
                syncing = false;
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);

            if (syncing || Document == null)
            {
                return;
            }
            syncing = true;
            try
            {
                SetCurrentValue(TextProperty, TextFormatter.GetText(Document));
            }
            finally
            {
                syncing = false;
            }
        }
    }
}
