// Stand-in for the SIP client's WPF controls (BogheControls), written for this project: plain item, screen and video controls.
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace BogheControls
{
    /// <summary>
    /// A list item view showing one value. Value is set directly, by binding, or from the DataContext when that
    /// is a T (for T = string, also a list group's name); ValueLoaded is raised each time it changes to a non-null value.
    /// </summary>
    public class BaseItem<T> : UserControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(T), typeof(BaseItem<T>),
            new PropertyMetadata(default(T), (d, e) => ((BaseItem<T>)d).OnValueChanged()));

        public BaseItem()
        {
            DataContextChanged += (sender, e) =>
            {
                if (e.NewValue is T value)
                {
                    Value = value;
                }
                else if (typeof(T) == typeof(string) && e.NewValue != null)
                {
                    Value = (T)(object)((e.NewValue as CollectionViewGroup)?.Name ?? e.NewValue).ToString();
                }
            };
        }

        public T Value
        {
            get => (T)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public event EventHandler ValueLoaded;

        protected virtual void OnValueChanged()
        {
            if (Value != null)
            {
                ValueLoaded?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public class BaseScreen : UserControl
    {
    }

    public class BButton : Button
    {
    }

    /// <summary>
    /// Area a video is drawn in; Handle is the native window it sits in (zero until shown).
    /// </summary>
    public class VideoDisplay : Border
    {
        public IntPtr Handle => (PresentationSource.FromVisual(this) as HwndSource)?.Handle ?? IntPtr.Zero;
    }
}

namespace BogheControls.Utils
{
    public static class MyImageConverter
    {
        /// <summary>
        /// Shows a base64-encoded picture (as directories store it) in target; callable from any thread. Bad data leaves target as it is.
        /// </summary>
        public static void FromLdapBase64(string base64, Image target)
        {
            if (target == null || string.IsNullOrWhiteSpace(base64))
            {
                return;
            }
            BitmapImage image;
            try
            {
                image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = new MemoryStream(Convert.FromBase64String(base64.Trim()));
                image.EndInit();
                image.Freeze();
            }
            catch (Exception)
            {
                return;
            }
            if (target.Dispatcher.CheckAccess())
            {
                target.Source = image;
            }
            else
            {
                target.Dispatcher.BeginInvoke(new Action(() => target.Source = image));
            }
        }
    }
}

// Namespaces that callers import though they use no type of them; each needs a type to exist.
namespace BogheControls.Contacts.Pictures.Microsoft { internal static class ContactPicturesNamespace { } }
namespace BogheControls.Windows_Phone.Log { internal static class WindowsPhoneLogNamespace { } }
