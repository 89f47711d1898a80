using System;
using Android.App;
using Android.Content;
using AndroidX.Browser.CustomTabs;
using MIROVIA.Common;

namespace MIROVIA.Droid.UI.Views.ShowDetails
{
    /// <summary>
    /// Opens web links of an activity in a custom tab of the browser: BindService binds the
    /// browser's custom tabs service, Warmup prepares it once connected. Without a bound service,
    /// links open in the browser through an ACTION_VIEW intent.
    /// </summary>
    public class MiroviaCustomTabActivityManager
    {
        /// <summary>
        /// The browser whose custom tabs service is bound when no package is given.
        /// </summary>
        private const string DefaultBrowserPackageName = "com.android.chrome";

        private readonly Activity _activity;
        private CustomTabsClient _client;
        private ServiceConnection _connection;

        public MiroviaCustomTabActivityManager(Activity activity)
        {
            _activity = activity;
        }

        /// <summary>
        /// Raised once the custom tabs service is connected; Warmup works from then on.
        /// </summary>
        public event EventHandler CustomTabsServiceConnected;

        /// <summary>
        /// The connection to pass to UnbindService; null while nothing is bound.
        /// </summary>
        public IServiceConnection Connection => _connection;

        /// <summary>
        /// Returns false when no browser offers a custom tabs service: the caller then opens its
        /// links itself.
        /// </summary>
        public bool BindService(string packageName)
        {
            if (_connection != null)
            {
                return true;
            }

            var connection = new ServiceConnection(this);
            try
            {
                if (!CustomTabsClient.BindCustomTabsService(_activity, packageName ?? DefaultBrowserPackageName, connection))
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                ErrorManagementService.RecordExceptionForAnalytic(e, nameof(MiroviaCustomTabActivityManager), nameof(BindService));
                return false;
            }

            _connection = connection;
            return true;
        }

        /// <summary>
        /// Asks the browser to start in the background; false until the service is connected.
        /// </summary>
        public bool Warmup(long flags)
        {
            return _client?.Warmup(flags) ?? false;
        }

        /// <summary>
        /// Opens the url in a custom tab (the given intent, or a default one) when the service is
        /// connected, otherwise, or when openInBrowser is set, in the browser.
        /// </summary>
        public void LaunchUrl(string url, CustomTabsIntent customTabsIntent, bool openInBrowser)
        {
            if (string.IsNullOrEmpty(url))
            {
                return;
            }

            var uri = Android.Net.Uri.Parse(url);
            try
            {
                if (!openInBrowser && _client != null)
                {
                    (customTabsIntent ?? new CustomTabsIntent.Builder().Build()).LaunchUrl(_activity, uri);
                    return;
                }

                _activity.StartActivity(new Intent(Intent.ActionView, uri));
            }
            catch (ActivityNotFoundException e)
            {
                ErrorManagementService.RecordExceptionForAnalytic(e, nameof(MiroviaCustomTabActivityManager), nameof(LaunchUrl));
            }
        }

        private void OnConnected(CustomTabsClient client)
        {
            _client = client;
            CustomTabsServiceConnected?.Invoke(this, EventArgs.Empty);
        }

        private void OnDisconnected()
        {
            _client = null;
            _connection = null;
        }

        private class ServiceConnection : CustomTabsServiceConnection
        {
            private readonly WeakReference<MiroviaCustomTabActivityManager> _manager;

            public ServiceConnection(MiroviaCustomTabActivityManager manager)
            {
                _manager = new WeakReference<MiroviaCustomTabActivityManager>(manager);
            }

            public override void OnCustomTabsServiceConnected(ComponentName name, CustomTabsClient client)
            {
                if (_manager.TryGetTarget(out var manager))
                {
                    manager.OnConnected(client);
                }
            }

            public override void OnServiceDisconnected(ComponentName name)
            {
                if (_manager.TryGetTarget(out var manager))
                {
                    manager.OnDisconnected();
                }
            }
        }
    }
}
