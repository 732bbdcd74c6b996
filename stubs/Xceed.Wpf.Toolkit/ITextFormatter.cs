// Stand-in for Xceed.Wpf.Toolkit.ITextFormatter (converts between a FlowDocument and the RichTextBox's Text).
using System.Windows.Documents;

namespace Xceed.Wpf.Toolkit
{
    public interface ITextFormatter
    {
        string GetText(FlowDocument document);
        void SetText(FlowDocument document, string text);
    }
}
