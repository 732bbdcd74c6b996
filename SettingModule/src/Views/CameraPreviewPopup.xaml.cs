/*
 * Shows a live preview of the first video capture device in a popup window that displays itself as
 * soon as it is constructed. On Loaded it picks the first device, reads that device's resolution
 * list and prefers a 1280x720 entry. It then starts the preview through a background STA thread
 * that hands SetCamera(true) to the UI thread. SetCamera creates or closes the hosted
 * CameraControl under Lock and on the dispatcher thread. On Unloaded it closes the camera and
 * clears the resolution list and camera name, so the next Loaded reads the device again.
 */
using Camera_NET;
using Infrastructure.embedded;
using Infrastructure.Support;
using log4net;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.ComTypes;
using System.Windows;
using System.Windows.Forms.Integration;

namespace SettingModule.Views
{
    /// <summary>
    /// Interaction logic for CameraPreviewPopup.xaml
    /// </summary>
    public partial class CameraPreviewPopup
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(CameraPreviewPopup));
        /// <summary>
        /// Static, so it is shared by every popup instance and serialises starting and stopping the
        /// preview across them.
        /// </summary>
        private static object Lock = new object();

        private CameraControl cameraControl;

        /// <summary>
        /// Identifier of the first device found; ObtainCamera sets it only when at least one device
        /// exists, and ObtainResolutions skips its work while it is null.
        /// </summary>
        private IMoniker moniker;

        private ResolutionList resolutions;
        /// <summary>
        /// Index into resolutions that is used when the preview starts; it stays 0 unless a
        /// 1280x720 entry is found.
        /// </summary>
        private int resolutionIndex;

        public CameraPreviewPopup()
        {
            InitializeComponent();

            Log.Debug("ScreenCameraPreview: Initialized");

            // Constructing the popup is enough to display it; the Loaded handler then starts the
            // preview.
            Show();
        }

        private void ScreenCameraPreview_Loaded(object sender, RoutedEventArgs e)
        {
            var data = new Dictionary<string, string>
            {
                {"screen_name", "ScreenCameraPreview"}
            };

            HockeyApp.SendEvent(HockeyApp.EVENT_SCREEN, data);

            // The camera must be obtained first, because ObtainResolutions needs the moniker that
            // ObtainCamera sets.
            ObtainCamera();

            Log.Info("Camera obtained...");

            ObtainResolutions();

            Log.Info("Resolution obtained...");

            Log.Info("Going to start camera...");

            // Runs on a separate STA thread, which hands SetCamera to the UI thread, so Lock is only
            // taken there and Unloaded cannot wait on it while the thread waits for the UI thread.
            var threadPreviewCamera = new System.Threading.Thread(StartCameraPreviewThreaded);
            threadPreviewCamera.SetApartmentState(System.Threading.ApartmentState.STA);
            threadPreviewCamera.Start();

            Log.Info("...done!");
        }

        private void ScreenCameraPreview_Unloaded(object sender, RoutedEventArgs e)
        {
            // When no control was ever created, SetCamera(false) finds cameraControl null and does
            // nothing.
            SetCamera(false);

            resolutions = null;

            // Clearing the name lets ObtainCamera search for devices again on the next Loaded;
            // clearing resolutions above does the same for ObtainResolutions.
            CameraName.Text = "";
        }

        private void StartCameraPreviewThreaded()
        {
            Dispatcher.Invoke((Action)(() => SetCamera(true)));
        }

        private void SetCamera(bool stream)
        {
            lock (Lock)
            {
                try
                {
                    if (stream)
                    {
                        Dispatcher.Invoke((Action)(() =>
                        {
                            // The null check makes a second start harmless, because an existing
                            // control is kept as it is.
                            if (cameraControl == null)
                            {
                                cameraControl = new CameraControl();
                                var host = new WindowsFormsHost { Child = cameraControl };
                                GridVideo.Children.Add(host);

                                // With no device or an empty list, this indexing throws after the
                                // host has been added; the catch below logs it and no preview
                                // starts.
                                cameraControl.SetCamera(moniker, resolutions[resolutionIndex]);
                            }
                        }));
                    }
                    else
                    {
                        Dispatcher.Invoke((Action)(() =>
                        {
                            if (cameraControl != null)
                            {
                                cameraControl.CloseCamera();
                                cameraControl = null;
                            }
                        }));
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("Error while working with camera - stream: " + stream, ex);
                }
            }
        }

        private void ObtainCamera()
        {
            // Returns early while a name is shown, so the device list is read once per load cycle.
            if (!string.IsNullOrEmpty(CameraName.Text)) return;

            CameraName.Text = "";

            CameraChoice cameraChoice = new CameraChoice();

            cameraChoice.UpdateDeviceList();

            // Only the first device is used; with none, the name stays empty and moniker is not
            // set here.
            if (cameraChoice.Devices.Count > 0)
            {
                CameraName.Text = cameraChoice.Devices[0].Name;
                Title = cameraChoice.Devices[0].Name;
                this.moniker = cameraChoice.Devices[0].Mon;
            }
        }

        private void ObtainResolutions()
        {
            if (resolutions != null) return;
            if (moniker == null) return;

            resolutions = Camera.GetResolutionList(this.moniker);

            try
            {
                // The first entry is shown with the "no HD" text. An empty list makes this index
                // throw, and the empty catch then leaves both texts and resolutionIndex unchanged.
                Resolution.Text = Strings.LocalCameraHDResolutionNo + " (" + resolutions[0] + ")";

                // The loop does not break, so the last 1280x720 entry wins; Title is the camera
                // name with that entry's suffix only.
                for (int i = 0; i < resolutions.Count; i++)
                    if (resolutions[i].Width == 1280 && resolutions[i].Height == 720)
                    {
                        // Example: for a list of 640x480 and 1280x720, resolutionIndex becomes 1,
                        // and both Resolution and Title show the 1280x720 entry.
                        resolutionIndex = i;
                        Resolution.Text = Strings.LocalCameraHDResolutionYes + " (" + resolutions[i] + ")";
                        Title = CameraName.Text + " (" + resolutions[i] + ")";
                    }
            }
            catch { }
        }
    }
}
