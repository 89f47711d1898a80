using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using com.lorvavex.mirovia.Helpers;
using MIROVIA.Common;
using MIROVIA.Core.ViewModels;
using MIROVIA.Droid.UI.Infra;
using MIROVIA.Droid.UI.Services;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;

namespace MIROVIA.Droid.UI.Views
{
    /// <summary>
    /// Sign-in page, shown when no trakt.tv session exists. The trakt.tv sign-in opens in the
    /// browser; trakt.tv then sends the browser to the callback address with a code, which opens
    /// this page again (intent filter below), and the code is exchanged for the session.
    /// </summary>
    [Activity(Label = "MIROVIA", NoHistory = true, ScreenOrientation = ScreenOrientation.Unspecified)]
    [IntentFilter(new[] { Intent.ActionView },
                  Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
                  DataSchemes = new[] { "http" }, DataHost = CallbackHost)]
    public class StartupView : AppCompatActivity
    {
        /// <summary>
        /// The callback address the app gives trakt.tv, the one Setup passes to
        /// StandardQueryBase.SetAppValues.
        /// </summary>
        internal const string CallbackHost = "lorvavex.com";
        internal const string CallbackUrl = "http://" + CallbackHost;

        /// <summary>
        /// The trakt.tv application id, the one Setup passes to StandardQueryBase.SetAppValues.
        /// </summary>
        internal const string TraktClientId = "YOUR_TRAKT_CLIENT_ID";

        private const string AuthorizeUrlFormat = "https://trakt.tv/oauth/authorize?response_type=code&client_id={0}&redirect_uri={1}";
        private const string RegisterUrl = "https://trakt.tv/auth/join";

        public StartupViewModel ViewModel { get; set; }

        private View _actions;
        private View _loader;
        private TextView _status;

        protected override void AttachBaseContext(Context @base)
        {
            // Needed to change language at runtime
            base.AttachBaseContext(AndroidLanguageSetterService.WrapContext(@base));
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            SetTheme(ThemeHelper.SelectedTheme);

            try
            {
                ServiceLocatorMirovia.AnalyticsService.SendView("StartupView");
            }
            catch (Exception e)
            {
                e.WriteLineIfDebuggerAttached();
            }

            base.OnCreate(savedInstanceState);

            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.startup_view);

            ViewModel = new StartupViewModel();
            ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
            ViewModel.PropertyChanged += OnViewModelPropertyChanged;

            FindViewById<TextView>(Resource.Id.startup_title).Text = Translations.Startup_FlipViewItem1_Title_Text;
            FindViewById<TextView>(Resource.Id.startup_content).Text = Translations.Startup_FlipViewItem1_Content_Text;

            _actions = FindViewById(Resource.Id.startup_actions);
            _loader = FindViewById(Resource.Id.loader);
            _status = FindViewById<TextView>(Resource.Id.startup_status);

            var signInButton = FindViewById<Button>(Resource.Id.startup_signInButton);
            signInButton.Text = Translations.Startup_SignIn_Text;
            signInButton.Click += (_, _) => OpenSignInPage();

            var demoButton = FindViewById<Button>(Resource.Id.startup_demoButton);
            demoButton.Text = Translations.Startup_Demo_Text;
            demoButton.Click += (_, _) => EnterDemoModeAsync().FireAndForgetSafeAsync();

            var registerLink = FindViewById<TextView>(Resource.Id.startup_registerLink);
            registerLink.Text = Translations.Startup_Register_Text;
            registerLink.Clickable = true;
            registerLink.Click += (_, _) => StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(RegisterUrl)));

            ComputeLoadingVisibility();

            var code = GetAuthorizationCode(Intent?.Data?.ToString());
            if (!string.IsNullOrEmpty(code))
            {
                // Back from trakt.tv: the code is exchanged for the session.
                FinalizeAuthenticationAsync(code).FireAndForgetSafeAsync();
            }
            else if (AndroidNavigationService.GetParameters(Intent).TryGetValue("AutoConnect", out var autoConnect)
                     && bool.TryParse(autoConnect, out var isAutoConnect) && isAutoConnect)
            {
                // The session was lost: the sign-in opens again without waiting for a tap.
                OpenSignInPage();
            }
        }

        protected override void OnResume()
        {
            RotationHelper.SetRotationPreferences(this);
            base.OnResume();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(StartupViewModel.IsLoading))
                ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(ComputeLoadingVisibility);
        }

        /// <summary>
        /// While the session is asked for, the actions are hidden and the progress shown.
        /// </summary>
        private void ComputeLoadingVisibility()
        {
            _loader.Visibility = ViewModel.IsLoading ? ViewStates.Visible : ViewStates.Gone;
            _actions.Visibility = ViewModel.IsLoading ? ViewStates.Gone : ViewStates.Visible;
            _status.Visibility = ViewModel.IsLoading ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// The trakt.tv sign-in and authorization page, in the browser.
        /// </summary>
        private void OpenSignInPage()
        {
            ServiceLocatorMirovia.AnalyticsService.SendAction("action", "OpenSignInPage");
            var url = string.Format(AuthorizeUrlFormat, Uri.EscapeDataString(TraktClientId), Uri.EscapeDataString(CallbackUrl));
            StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(url)));
        }

        private async Task FinalizeAuthenticationAsync(string code)
        {
            _status.Text = Translations.Startup_Code_Connection_ReachingTrakt;
            // On success the view model opens the home; on failure it shows the error and the
            // user can sign in again from here.
            await ViewModel.TryToFinalizeAuthentAsync(code, CallbackUrl);
        }

        private async Task EnterDemoModeAsync()
        {
            try
            {
                await ViewModel.EnterDemoModeAsync();
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(StartupView), nameof(EnterDemoModeAsync));
                await ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(ex);
            }
        }

        /// <summary>
        /// The "code" of a callback address (http://CALLBACK/?code=...); null for any other link.
        /// </summary>
        private static string GetAuthorizationCode(string url)
        {
            if (string.IsNullOrEmpty(url) || !Uri.TryCreate(url, UriKind.Absolute, out var uri)
                || !string.Equals(uri.Host, CallbackHost, StringComparison.OrdinalIgnoreCase))
                return null;

            return uri.Query.TrimStart('?')
                      .Split('&', StringSplitOptions.RemoveEmptyEntries)
                      .Select(p => p.Split('=', 2))
                      .Where(p => p.Length == 2 && p[0] == "code")
                      .Select(p => Uri.UnescapeDataString(p[1]))
                      .FirstOrDefault();
        }
    }
}
