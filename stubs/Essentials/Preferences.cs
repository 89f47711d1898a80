// Stands in for Microsoft.Maui.Storage.Preferences / IPreferences (Maui Essentials), which only throw on plain net10.0.
namespace Microsoft.Maui.Storage
{
    public interface IPreferences
    {
        T Get<T>(string key, T defaultValue, string sharedName = null);
        void Set<T>(string key, T value, string sharedName = null);
        void Remove(string key, string sharedName = null);
    }

    public static class Preferences
    {
        public static IPreferences Default { get; } = new FilePreferences();

        /// <summary>
        /// Takes any JSON-serializable type, unlike Maui, which throws NotSupportedException for
        /// unsupported types.
        /// </summary>
        private sealed class FilePreferences : IPreferences
        {
            public T Get<T>(string key, T defaultValue, string sharedName = null) => JsonSettingsFile.Current.Get(key, defaultValue, sharedName);

            public void Set<T>(string key, T value, string sharedName = null) => JsonSettingsFile.Current.Set(key, value, sharedName);

            public void Remove(string key, string sharedName = null) => JsonSettingsFile.Current.Remove(key, sharedName);
        }
    }
}
