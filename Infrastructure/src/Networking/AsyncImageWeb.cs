/*
 * Downloads an image over HTTP and decodes it into a frozen WPF bitmap, returning null for an
 * empty URL or any failure.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using log4net;

namespace Infrastructure.Networking
{
    public class AsyncImageWeb
    {
        /// <summary>
        /// One client is shared by all instances; a request that takes longer than ten seconds
        /// fails and lands in the catch.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private static readonly ILog Log = LogManager.GetLogger(typeof(AsyncImageWeb));

        /// <summary>
        /// The image at the URL, frozen so any thread may use it; null when it cannot be fetched or read.
        /// </summary>
        public async Task<ImageSource> MakeAsyncRequest(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }
            try
            {
                byte[] data = await Client.GetByteArrayAsync(url).ConfigureAwait(false);
                var image = new BitmapImage();
                image.BeginInit();
                // OnLoad decodes the whole stream during EndInit, so the memory stream is not
                // needed afterwards.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = new MemoryStream(data);
                image.EndInit();
                // After ConfigureAwait(false) this code may run on a pool thread, so freezing is
                // what lets the UI thread use the image.
                image.Freeze();
                return image;
            }
            catch (Exception ex)
            {
                Log.Warn("Image download failed for " + url + ": " + ex.Message);
                return null;
            }
        }
    }
}
