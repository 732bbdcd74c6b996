// Stand-in for the SIP client core (BogheCore), written for this project: settings kept per folder in configuration.xml in the data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using BogheCore.Events;

namespace BogheCore.Services.Impl
{
    /// <summary>
    /// Settings as text, by folder (or section) and entry, written to the file on every change:
    /// &lt;configuration&gt;&lt;folder name="GENERAL"&gt;&lt;entry name="DISPLAY_NAME"&gt;…&lt;/entry&gt;…
    /// </summary>
    public class ConfigurationService : LocalService, IConfigurationService
    {
        public const string ConfigurationFileName = "configuration.xml";

        private readonly Dictionary<string, Dictionary<string, string>> _folders =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.Ordinal);

        public ConfigurationService(ServiceManager manager) : base(manager) { }

        protected override string FileName => ConfigurationFileName;

        public event EventHandler<ConfigurationEventArgs> onConfigurationEvent;

        public T Get<T>(string folder, string entry, T defaultValue)
        {
            Load();
            string text;
            lock (Sync)
            {
                if (folder == null || entry == null || !_folders.TryGetValue(folder, out var entries) ||
                    !entries.TryGetValue(entry, out text))
                {
                    return defaultValue;
                }
            }
            return TryParse(text, out T value) ? value : defaultValue;
        }

        public bool Set<T>(string folder, string entry, T value)
        {
            if (folder == null || entry == null)
            {
                return false;
            }
            Load();
            lock (Sync)
            {
                var text = ToText(value);
                if (text == null)
                {
                    if (_folders.TryGetValue(folder, out var old))
                    {
                        old.Remove(entry);
                    }
                }
                else
                {
                    if (!_folders.TryGetValue(folder, out var entries))
                    {
                        _folders[folder] = entries = new Dictionary<string, string>(StringComparer.Ordinal);
                    }
                    entries[entry] = text;
                }
            }
            var saved = Save();
            Raise(onConfigurationEvent, new ConfigurationEventArgs(folder, entry, value));
            return saved;
        }

        public string GetFullPath(string fileName)
        {
            Directory.CreateDirectory(DataFolder);
            var folder = DataFolder.EndsWith(Path.DirectorySeparatorChar.ToString()) ? DataFolder : DataFolder + Path.DirectorySeparatorChar;
            return string.IsNullOrEmpty(fileName) ? folder : Path.Combine(folder, fileName);
        }

        protected override void Read(string path)
        {
            _folders.Clear();
            if (path == null)
            {
                return;
            }
            try
            {
                foreach (var folder in XDocument.Load(path).Root.Elements("folder"))
                {
                    var entries = new Dictionary<string, string>(StringComparer.Ordinal);
                    foreach (var entry in folder.Elements("entry"))
                    {
                        entries[(string)entry.Attribute("name")] = entry.Value;
                    }
                    _folders[(string)folder.Attribute("name")] = entries;
                }
            }
            catch (Exception)
            {
                _folders.Clear(); // unreadable file: start again with defaults
            }
        }

        protected override void Write(string path)
        {
            new XDocument(new XElement("configuration",
                _folders.Select(f => new XElement("folder", new XAttribute("name", f.Key),
                    f.Value.Select(e => new XElement("entry", new XAttribute("name", e.Key), e.Value)))))).Save(path);
        }

        /// <summary>
        /// Text form of a value: invariant culture, null for null.
        /// </summary>
        public static string ToText(object value)
        {
            switch (value)
            {
                case null: return null;
                case DateTime d: return d.ToString("o", CultureInfo.InvariantCulture);
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                default: return value.ToString();
            }
        }

        /// <summary>
        /// Reads text as T (string, bool incl. "1"/"0", enum by name or number, number, date …).
        /// </summary>
        public static bool TryParse<T>(string text, out T value)
        {
            value = default(T);
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            try
            {
                object parsed;
                if (type == typeof(string) || type == typeof(object))
                {
                    parsed = text;
                }
                else if (type.IsEnum)
                {
                    parsed = Enum.Parse(type, text.Trim(), true);
                }
                else if (type == typeof(bool))
                {
                    parsed = text.Trim() == "1" || (text.Trim() != "0" && bool.Parse(text.Trim()));
                }
                else if (type == typeof(DateTime))
                {
                    parsed = DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                }
                else
                {
                    parsed = Convert.ChangeType(text.Trim(), type, CultureInfo.InvariantCulture);
                }
                value = (T)parsed;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
