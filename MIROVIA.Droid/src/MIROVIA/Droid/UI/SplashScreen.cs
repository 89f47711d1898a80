/*
 * Acts as the launcher activity and as the target for trakt.tv web links, then immediately sends
 * the user on. OnCreate initializes the MAUI platform helpers and keeps the launching intent in a
 * static field for later reading. It goes to the home page when an offline login succeeds,
 * otherwise to the startup page. NoHistory drops this activity from the back stack once another
 * page opens.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MIROVIA.DataAccess.Login;

namespace MIROVIA.Droid.UI
{
	[Activity(Label = "TV Show Tracker - trakt.tv client",
        MainLauncher = true,
        Icon = "@mipmap/ic_launcher_hexagon",
        Theme = "@style/Theme.Splash",
        NoHistory = true,
        ScreenOrientation = ScreenOrientation.Unspecified)]
    [IntentFilter(new[] { Android.Content.Intent.ActionView },
                  Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable },
        DataSchemes = new[] { "http", "https" }, DataHost = "trakt.tv", AutoVerify = false)]
    [IntentFilter(new[] { Android.Content.Intent.ActionView },
                  Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable },
                  DataSchemes = new[] { "http", "https" },
                  DataHosts = new[] { "trakt.tv", "www.trakt.tv" }, AutoVerify = false,
                  DataPathPrefixes = new[] { "/shows/" })]


    [Android.Runtime.Preserve(AllMembers = true)]
    public class SplashScreen : Activity
	{
        // Static so other code can still read the launch intent, such as a tapped show link, after
        // this activity is gone.
        public static Android.Content.Intent _openingIntent = null;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		    Android.Util.Log.Warn("MIROVIA", "spaslh init");

#pragma warning disable IL2026, IL3050
            // Suppresses the trimming and AOT analyzer warnings for this call only.
            Microsoft.Maui.ApplicationModel.Platform.Init(this, savedInstanceState);
#pragma warning restore IL2026, IL3050

            _openingIntent = this.Intent;

            if (LoginQuery.TryConnectOffline())
            {
                MIROVIA.Helpers.IOC.ServiceLocatorMirovia.NavigationService.NavigateToHomePage();
            }
            else
            {
                MIROVIA.Helpers.IOC.ServiceLocatorMirovia.NavigationService.NavigateToStartupPage(false);
            }
        }
    }
}
