/*
 * Shows one short message as a chat bubble. When the bound value arrives, the bubble is styled by
 * direction, a relative time is set, the text is rendered with emoticons into the rich text box,
 * and words that look like web addresses become hyperlinks. The history service is then told to
 * update the event. A link click opens its address through the system shell, but only for absolute
 * http or https URIs.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Documents;
using System.Windows.Media;
using BogheCore;
using BogheCore.Model;
using BogheCore.Services;
using BogheControls;
using BogheCore.Utils;
using Infrastructure;
using Infrastructure.Services.Impl;
using Infrastructure.Support;
using log4net;

namespace ChatModule.Views
{
    /// <summary>
    /// Interaction logic for ItemShortMessage.xaml
    /// </summary>
    public partial class ItemShortMessage : BaseItem<HistoryShortMessageEvent>
    {
        private readonly IHistoryService _historyService;
        string content;
        public ItemShortMessage()
        {
            InitializeComponent();
            _historyService =
                Win32ServiceManager.SharedManager.HistoryService;

            // Styling waits for ValueLoaded because Value is not yet set in the constructor.
            ValueLoaded += ItemShortMessage_ValueLoaded;
        }

        void ItemShortMessage_ValueLoaded(object sender, EventArgs e)
        {
            HistoryShortMessageEvent data = Value;
            if (data == null) return;

            PointCollection points = new PointCollection();

            // Only Outgoing and Incoming change the style. Any other status keeps the XAML
            // defaults, and the empty point set is never assigned.
            switch (data.Status)
            {
                case HistoryEvent.StatusType.Outgoing:
                    BorderHdr.Margin = new Thickness(40, 0, 8, 0);
                    BorderHdr.Background = (Brush)FindResource("ChatBackgroundSent");

                    // Outgoing tail: a 10×10 right triangle set at the right edge. The Incoming
                    // case mirrors it on the left.
                    points.Add(new Point(0d, 0d));
                    points.Add(new Point(10d, 10d));
                    points.Add(new Point(0d, 10d));
                    Boxtip.Points = points;
                    Boxtip.HorizontalAlignment = HorizontalAlignment.Right;
                    Boxtip.Fill = (Brush)FindResource("ChatBackgroundSent");
                    LabelContent.Foreground = (Brush)FindResource("IncomingCallBackground");
                    LabelDate.Foreground = (Brush)FindResource("MediumGray");
                    break;

                case HistoryEvent.StatusType.Incoming:
                    BorderHdr.Margin = new Thickness(8, 0, 40, 0);
                    BorderHdr.Background = (Brush)FindResource("ChatBackgroundReceived");

                    points.Add(new Point(10d, 0d));
                    points.Add(new Point(10d, 10d));
                    points.Add(new Point(0d, 10d));
                    Boxtip.Points = points;
                    Boxtip.HorizontalAlignment = HorizontalAlignment.Left;
                    Boxtip.Fill = (Brush)FindResource("ChatBackgroundReceived");
                    LabelContent.Foreground = (Brush)FindResource("IncomingCallBackground");
                    LabelDate.Foreground = (Brush)FindResource("MediumGray");
                    break;
            }

            LabelDate.Content = PrettyTime.GetStringTimeAgoForMessage(data.Date);

            SetText();
            _historyService.UpdateEvent(Value);
        }

        private async void SetText()
        {
            Paragraph paragraph = LoadText(EmoticonRender.GetRichTextBoxFromString(Value.Content));

            LabelContent.Document.Blocks.Clear();
            LabelContent.Document.Blocks.Add(paragraph);
        }
        /// <summary>
        /// Any exception from link detection is swallowed, so the paragraph is still shown even if
        /// only some of its links were made.
        /// </summary>
        private Paragraph LoadText(Paragraph paragraph)
        {
            try
            {
                DetectURLs(paragraph);
            }
            catch
            {

            }
            return paragraph;
        }

        private void DetectURLs(Paragraph par)
        {
            foreach (var str in new TextRange(par.ContentStart, par.ContentEnd).Text.Split(' '))
            {
                if (Tools.IsHyperlink(str) || (str.StartsWith("www.") && str.Length > 5))
                {

                    var uri = new Uri(str, UriKind.RelativeOrAbsolute);
                    if (!uri.IsAbsoluteUri)
                    {
                        uri = new Uri("http://" + str, UriKind.Absolute);
                    }
                    // Absolute URIs with other schemes, such as ftp or mailto, are not linked.
                    if (uri != null && IsWebUri(uri))
                    {
                        for (TextPointer start = par.ContentStart;
                             start != null;
                             start = start.GetNextContextPosition(LogicalDirection.Forward))
                        {
                            if (start.GetPointerContext(LogicalDirection.Forward) == TextPointerContext.Text)
                            {
                                // Only the first match within each run is linked. A text run that
                                // lacks the word is passed over.
                                int offset = start.GetTextInRun(LogicalDirection.Forward).IndexOf(str);
                                if(offset == -1)
                                {
                                    continue;
                                }

                                TextPointer tpStart = start.GetPositionAtOffset(offset);
                                TextPointer tpEnd = tpStart.GetPositionAtOffset(str.Length);
                                // Creating the Hyperlink splits the run, so the walk goes on
                                // after the new link, not into it.
                                Hyperlink hyperLink = new Hyperlink(tpStart, tpEnd);

                                hyperLink.Click += Hyperlink_Click;
                                hyperLink.NavigateUri = uri;
                                start = hyperLink.ElementEnd;
                            }
                        }
                    }
                }
            }
        }

        private static bool IsWebUri(Uri uri)
        {
            return uri.IsAbsoluteUri
                   && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// The scheme is checked again at click time, so a link whose NavigateUri is not http or
        /// https opens nothing.
        /// </summary>
        private void Hyperlink_Click(object sender, EventArgs e)
        {
            Uri uri = ((Hyperlink)sender).NavigateUri;
            if (uri == null || !IsWebUri(uri))
            {
                return;
            }
            System.Diagnostics.Process.Start(uri.AbsoluteUri);
        }
    }
}
