// Stands in for the Android API: the AndroidX Browser custom tabs classes the app's details screens call (the stand-in device has no browser with a custom tabs service, so binding fails and links open through a browser ACTION_VIEW intent).
using System;
using Android.Content;
using Android.Runtime;

namespace AndroidX.Browser.CustomTabs
{
    [Register("androidx/browser/customtabs/CustomTabsClient", DoNotGenerateAcw = true)]
    public partial class CustomTabsClient : Java.Lang.Object
    {
        internal CustomTabsClient()
        {
        }

        /// <summary>
        /// Binds the custom tabs service of the given browser package. No browser on the stand-in
        /// device offers one, so nothing is bound and false is returned, as on a phone without
        /// such a browser.
        /// </summary>
        public static bool BindCustomTabsService(Context context, string packageName, CustomTabsServiceConnection connection)
        {
            return false;
        }

        public virtual bool Warmup(long flags)
        {
            return true;
        }
    }

    [Register("androidx/browser/customtabs/CustomTabsServiceConnection", DoNotGenerateAcw = true)]
    public abstract partial class CustomTabsServiceConnection : Java.Lang.Object, IServiceConnection
    {
        protected CustomTabsServiceConnection()
        {
        }

        public abstract void OnCustomTabsServiceConnected(ComponentName name, CustomTabsClient client);

        public abstract void OnServiceDisconnected(ComponentName name);
    }

    /// <summary>An ACTION_VIEW intent for the link, which the browser shows in a tab.</summary>
    [Register("androidx/browser/customtabs/CustomTabsIntent", DoNotGenerateAcw = true)]
    public sealed partial class CustomTabsIntent : Java.Lang.Object
    {
        CustomTabsIntent(Intent intent)
        {
            Intent = intent;
        }

        public Intent Intent { get; }

        public void LaunchUrl(Context context, Android.Net.Uri url)
        {
            Intent.SetData(url);
            context.StartActivity(Intent);
        }

        public sealed partial class Builder : Java.Lang.Object
        {
            public Builder()
            {
            }

            public CustomTabsIntent Build()
            {
                return new CustomTabsIntent(new Intent(Intent.ActionView));
            }
        }
    }
}
