/*
 * Converts between the rich-text document of an Xceed rich text box and plain message text.
 * GetText walks each paragraph's inlines in order and appends run text, the emoticon token for
 * each embedded image, and a newline for each line break. SetText replaces the document's content
 * with the single block EmoticonRender builds from a string.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;
using Infrastructure.Support;
using Xceed.Wpf.Toolkit;

namespace ChatModule.Model
{
    public class MessageInputFormatter : ITextFormatter
    {
        public string GetText(FlowDocument document)
        {
            string result = "";
            var block = document.Blocks.FirstBlock;
            while (block != null)
            {
                Inline inline = null;
                // Blocks other than paragraphs add nothing to the result.
                if (block is Paragraph)
                {
                    inline = ((Paragraph)block).Inlines.FirstInline;
                    while (inline != null)
                    {
                        if (inline is Run)
                            result += ((Run)inline).Text;
                        // The image's source URI is reduced to its last path segment, so
                        // ".../x.png" becomes "x.png", which EmoticonRender maps back to its
                        // token.
                        if (inline is InlineUIContainer && ((InlineUIContainer)inline).Child is System.Windows.Controls.Image)
                            result += EmoticonRender.getEmoticonString(
                                ((Image)
                                ((InlineUIContainer)inline).Child).Source.ToString().Split('/').Last());
                        if (inline is LineBreak)
                            result += Environment.NewLine;

                        inline = inline.NextInline;
                    }
                }
                block = block.NextBlock;
            }

            return result;
        }

        public void SetText(FlowDocument document, string text)
        {
            // Clearing first keeps old content from staying in front of the new block.
            document.Blocks.Clear();
            document.Blocks.Add(EmoticonRender.GetRichTextBoxFromString(text));
        }
    }
}
