// Stands in for Plugin.Settings (CrossSettings.Current, ISettings), which no package serves for net10.0.
using Microsoft.Maui.Storage;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        T GetValueOrDefault<T>(string key, T defaultValue, string fileName = null);
        bool AddOrUpdateValue<T>(string key, T value, string fileName = null);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings();

        /// <summary>
        /// fileName just prefixes keys in one JSON file, unlike Plugin.Settings' separate named
        /// stores.
        /// </summary>
        private sealed class FileSettings : ISettings
        {
            public T GetValueOrDefault<T>(string key, T defaultValue, string fileName = null) => JsonSettingsFile.Current.Get(key, defaultValue, fileName);

            public bool AddOrUpdateValue<T>(string key, T value, string fileName = null) => JsonSettingsFile.Current.Set(key, value, fileName);
        }
    }
}
