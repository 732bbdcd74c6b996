/*
 * Shows an audio/video call borderless and maximized, with its own local and remote video
 * displays. Both displays are visible only when the session's media type includes video; two
 * seconds after construction their window handles are handed to the session's media manager, the
 * remote one to the consumer and the local one to the producer. Closing, by the exit button or
 * Escape, hides both displays.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using BogheControls;
using BogheCore;
using BogheCore.Sip;
using log4net;
using org.doubango.tinyWRAP;

namespace CallModule.Views
{
    public partial class FullScreen
    {
        private VideoDisplay _videoDisplayLocal;
        private VideoDisplay _videoDisplayRemote;
        private static readonly ILog Log =
            LogManager.GetLogger(typeof(FullScreen));

        public FullScreen(MyAVSession avSession)
        {
            InitializeComponent();

            Show();
            Log.Debug("Loaded");
            AvSession = avSession;

            WindowStyle = WindowStyle.None;
            WindowState = WindowState.Maximized;

            _videoDisplayLocal = new VideoDisplay();
            _videoDisplayRemote = new VideoDisplay();

            BorderVideoDisplayLocal.Child = _videoDisplayLocal;
            BorderVideoDisplayRemote.Child = _videoDisplayRemote;


            _videoDisplayLocal.Visibility = System.Windows.Visibility.Hidden;
            _videoDisplayRemote.Visibility = System.Windows.Visibility.Hidden;
            // Visibility follows the Video flag in MediaType; an audio-only call leaves both
            // displays hidden, so the delayed step below passes no handles.
            _videoDisplayLocal.Visibility = ((AvSession.MediaType &
                                              MediaType.Video) == MediaType.Video)
                ? System.Windows.Visibility.Visible
                : System.Windows.Visibility.Hidden;
            _videoDisplayRemote.Visibility = ((AvSession.MediaType &
                                               MediaType.Video) == MediaType.Video)
                ? System.Windows.Visibility.Visible
                : System.Windows.Visibility.Hidden;

            // The continuation runs on the synchronization context captured here in the
            // constructor, so Visibility and Handle are read on the UI thread.
            Task.Delay(2000).ContinueWith(_ =>
            {
                if (_videoDisplayRemote.Visibility == System.Windows.Visibility.Visible)
                {
                    Log.Debug("remote display visible");
                    // The native window handle is passed as a 64-bit integer; remote video goes to
                    // the consumer and the local preview to the producer.
                    AvSession.MediaSessionMgr.consumerSetInt64(
                        twrap_media_type_t.twrap_media_video,
                        "remote-hwnd", _videoDisplayRemote.Handle.ToInt64());
                }

                if (_videoDisplayLocal.Visibility == System.Windows.Visibility.Visible)
                {
                    Log.Debug("local display visible");
                    AvSession.MediaSessionMgr.producerSetInt64(
                        twrap_media_type_t.twrap_media_video,
                        "local-hwnd", _videoDisplayLocal.Handle.ToInt64());
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());

        }



        private void ExitFullScreen_Click(object sender, KeyEventArgs e)
        {

            // Only Escape closes the window; other keys are ignored.
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        private void buttonExit_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }

        private MyAVSession AvSession { get; set; }

        private void FullScreen_Closing(object sender, System.ComponentModel.CancelEventArgs cancelEventArgs)
        {
            Log.Debug("Closing");
            _videoDisplayLocal.Visibility = System.Windows.Visibility.Hidden;
            _videoDisplayRemote.Visibility = System.Windows.Visibility.Hidden;
        }
    }
}
