using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;

namespace Infrastructure.Support
{
    /// <summary>
    /// Emoticons in chat text: text codes such as ":)" are shown as the images in embedded/Images/Emoticons,
    /// and an image is turned back into its code by its file name.
    /// </summary>
    public static class EmoticonRender
    {
        public const string ImageFolderUri = "pack://application:,,,/Infrastructure;component/embedded/Images/Emoticons/";

        /// <summary>
        /// Code → image file name. Longer codes are matched first.
        /// </summary>
        public static readonly IReadOnlyList<KeyValuePair<string, string>> Emoticons = new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>(":'(", "cry.png"),
            new KeyValuePair<string, string>(">:(", "angry.png"),
            new KeyValuePair<string, string>(":)", "smile.png"),
            new KeyValuePair<string, string>(":(", "sad.png"),
            new KeyValuePair<string, string>(";)", "wink.png"),
            new KeyValuePair<string, string>(":D", "laugh.png"),
            new KeyValuePair<string, string>(":P", "tongue.png"),
            new KeyValuePair<string, string>(":O", "surprised.png"),
            new KeyValuePair<string, string>("<3", "heart.png"),
            new KeyValuePair<string, string>("(y)", "thumbsup.png"),
        };

        private static readonly List<KeyValuePair<string, string>> ByLength =
            Emoticons.OrderByDescending(e => e.Key.Length).ToList();

        /// <summary>
        /// The text code for an emoticon named by its image file name ("smile.png"), its name ("smile") or its
        /// code (":)"); "" when the key names no emoticon.
        /// </summary>
        public static string getEmoticonString(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return string.Empty;
            }
            foreach (var e in Emoticons)
            {
                if (e.Key == key
                    || string.Equals(e.Value, key, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.GetFileNameWithoutExtension(e.Value), key, StringComparison.OrdinalIgnoreCase))
                {
                    return e.Key;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Splits text into pieces: plain text (IsEmoticon false, Text = the text) and emoticons (IsEmoticon
        /// true, Text = the image file name), in order.
        /// </summary>
        public static List<(bool IsEmoticon, string Text)> Tokenize(string text)
        {
            var pieces = new List<(bool, string)>();
            if (string.IsNullOrEmpty(text))
            {
                return pieces;
            }
            int plainStart = 0, i = 0;
            while (i < text.Length)
            {
                KeyValuePair<string, string> match = ByLength.FirstOrDefault(e => string.CompareOrdinal(text, i, e.Key, 0, e.Key.Length) == 0);
                if (match.Key == null)
                {
                    i++;
                    continue;
                }
                if (i > plainStart)
                {
                    pieces.Add((false, text.Substring(plainStart, i - plainStart)));
                }
                pieces.Add((true, match.Value));
                i += match.Key.Length;
                plainStart = i;
            }
            if (plainStart < text.Length)
            {
                pieces.Add((false, text.Substring(plainStart)));
            }
            return pieces;
        }

        /// <summary>
        /// A paragraph of the text with each emoticon code shown as its image and line breaks kept.
        /// </summary>
        public static Paragraph GetRichTextBoxFromString(string text)
        {
            var paragraph = new Paragraph();
            foreach (var piece in Tokenize(text))
            {
                if (piece.IsEmoticon)
                {
                    var image = new Image
                    {
                        Source = new BitmapImage(new Uri(ImageFolderUri + piece.Text, UriKind.Absolute)),
                        Width = 18,
                        Height = 18,
                        Stretch = System.Windows.Media.Stretch.Uniform
                    };
                    paragraph.Inlines.Add(new InlineUIContainer(image) { BaselineAlignment = BaselineAlignment.Center });
                    continue;
                }
                string[] lines = piece.Text.Replace("\r\n", "\n").Split('\n');
                for (int l = 0; l < lines.Length; l++)
                {
                    if (l > 0)
                    {
                        paragraph.Inlines.Add(new LineBreak());
                    }
                    if (lines[l].Length > 0)
                    {
                        paragraph.Inlines.Add(new Run(lines[l]));
                    }
                }
            }
            return paragraph;
        }
    }
}
