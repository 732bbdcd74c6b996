// Stand-in for Xceed.Wpf.Toolkit.PlainTextFormatter (the document's content as plain text).
using System.Windows.Documents;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// Reads and writes the whole document as plain text through a TextRange. The paragraph break
    /// that always closes a FlowDocument is left out, so an empty document reads as "" and
    /// SetText(GetText(d)) gives back the same paragraphs.
    /// </summary>
    public class PlainTextFormatter : ITextFormatter
    {
        private const string ParagraphBreak = "\r\n";

        public string GetText(FlowDocument document)
        {
            string text = new TextRange(document.ContentStart, document.ContentEnd).Text;
            if (text.EndsWith(ParagraphBreak))
            {
                text = text.Substring(0, text.Length - ParagraphBreak.Length);
            }
            return text;
        }

        public void SetText(FlowDocument document, string text)
        {
            new TextRange(document.ContentStart, document.ContentEnd).Text = text ?? string.Empty;
        }
    }
}
