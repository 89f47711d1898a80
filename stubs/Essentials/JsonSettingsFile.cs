// Stands in for the platform storage behind Maui Essentials Preferences and Plugin.Settings: one JSON file under LocalApplicationData.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Microsoft.Maui.Storage
{
    /// <summary>
    /// Key–value store kept in &lt;LocalApplicationData&gt;/MIROVIA/settings.json, or in
    /// $MIROVIA_SETTINGS_DIR/settings.json when that variable is set. A named section (Maui's
    /// sharedName, Plugin.Settings' fileName) prefixes its keys with "section/". Each change is
    /// written to the file at once; another file is loaded when MIROVIA_SETTINGS_DIR changes.
    /// </summary>
    internal sealed class JsonSettingsFile
    {
        private static readonly object _currentLock = new object();
        private static JsonSettingsFile _current;

        private readonly object _lock = new object();
        private readonly string _path;
        private readonly Dictionary<string, JsonElement> _values = new Dictionary<string, JsonElement>();

        private JsonSettingsFile(string path)
        {
            _path = path;
            if (File.Exists(path))
                _values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path)) ?? _values;
        }

        public static JsonSettingsFile Current
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("MIROVIA_SETTINGS_DIR");
                if (string.IsNullOrEmpty(folder))
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "MIROVIA");
                var path = Path.GetFullPath(Path.Combine(folder, "settings.json"));
                lock (_currentLock)
                {
                    if (_current == null || _current._path != path)
                        _current = new JsonSettingsFile(path);
                    return _current;
                }
            }
        }

        public T Get<T>(string key, T defaultValue, string section)
        {
            lock (_lock)
            {
                if (!_values.TryGetValue(FullKey(key, section), out var element))
                    return defaultValue;
                try { return element.Deserialize<T>(); }
                catch (Exception ex) when (ex is JsonException || ex is NotSupportedException || ex is InvalidOperationException) { return defaultValue; }
            }
        }

        // A null value removes the key. Returns whether the stored value changed.
        public bool Set<T>(string key, T value, string section)
        {
            if (value == null)
                return Remove(key, section);
            var element = JsonSerializer.SerializeToElement(value);
            lock (_lock)
            {
                var fullKey = FullKey(key, section);
                if (_values.TryGetValue(fullKey, out var old) && old.GetRawText() == element.GetRawText())
                    return false;
                _values[fullKey] = element;
                Save();
                return true;
            }
        }

        public bool Remove(string key, string section)
        {
            lock (_lock)
            {
                if (!_values.Remove(FullKey(key, section)))
                    return false;
                Save();
                return true;
            }
        }

        private static string FullKey(string key, string section) => string.IsNullOrEmpty(section) ? key : section + "/" + key;

        private void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.WriteAllText(_path + ".tmp", JsonSerializer.Serialize(_values, new JsonSerializerOptions { WriteIndented = true }));
            File.Move(_path + ".tmp", _path, true);
        }
    }
}
