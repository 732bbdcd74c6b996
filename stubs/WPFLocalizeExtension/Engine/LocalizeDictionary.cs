// Stand-in for WPFLocalizeExtension.Engine.LocalizeDictionary (the current localization culture).
using System;
using System.ComponentModel;
using System.Globalization;
using System.Threading;

namespace WPFLocalizeExtension.Engine
{
    /// <summary>
    /// Holds the culture the UI is localized in; with <see cref="SetCurrentThreadCulture"/> it also
    /// applies that culture to the calling thread.
    /// </summary>
    public class LocalizeDictionary : INotifyPropertyChanged
    {
        public static LocalizeDictionary Instance { get; } = new LocalizeDictionary();

        private CultureInfo culture = CultureInfo.CurrentUICulture;

        private LocalizeDictionary() { }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// When true, setting <see cref="Culture"/> also sets the current thread's cultures.
        /// </summary>
        public bool SetCurrentThreadCulture { get; set; }

        public CultureInfo Culture
        {
            get => culture;
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }

                bool changed = !Equals(culture, value);
                culture = value;

                if (SetCurrentThreadCulture)
                {
                    Thread.CurrentThread.CurrentCulture = value;
                    Thread.CurrentThread.CurrentUICulture = value;
                }

                if (changed)
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Culture)));
                }
            }
        }
    }
}
