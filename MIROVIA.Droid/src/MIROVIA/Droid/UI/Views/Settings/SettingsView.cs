using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using com.lorvavex.mirovia.Helpers;
using com.lorvavex.mirovia.Services;
using MIROVIA.Core.Common;
using MIROVIA.Core.Infra;
using MIROVIA.Core.ViewModels.Settings;
using MIROVIA.Droid.UI.Infra;
using MIROVIA.Droid.UI.Services;
using MIROVIA.Droid.UI.Views.Settings;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;
using MIROVIA.MVVM.NavigationFramework;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace MIROVIA.Droid.UI.Views
{
    /// <summary>
    /// Settings page: five pages (display, UI customization, notifications, various, backup and restore)
    /// that edit one shared view model. Opened with "goToCusto=true", it shows the UI customization page.
    /// The file chosen for a settings restore comes back here (OnActivityResult).
    /// </summary>
    [Activity(Label = "MIROVIA", ScreenOrientation = ScreenOrientation.Unspecified)]
    public class SettingsView : AppCompatActivity
    {
        private const int UiCustomizationPageIndex = 1;

        /// <summary>
        /// Read by the settings pages when they build their views.
        /// </summary>
        public SettingsViewModel ViewModel { get; set; }

        private ViewPager _viewPager;

        protected override void AttachBaseContext(Context @base)
        {
            // Needed to change language at runtime
            base.AttachBaseContext(AndroidLanguageSetterService.WrapContext(@base));
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            ThemeHelper.PrepareScreen(this, nameof(SettingsView));

            base.OnCreate(savedInstanceState);

            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.settings_view);

            // Created before the pager, whose pages read it when they build their views.
            ViewModel = new SettingsViewModel();
            ViewModel.Init(AndroidNavigationService.GetParameters(Intent));

            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.Title = Translations.Settings_PageTitle_Text;

            _viewPager = FindViewById<ViewPager>(Resource.Id.settings_viewPager);
            _viewPager.Adapter = new SettingsPagerAdapter(SupportFragmentManager);

            // The font and font size changes reopen this page on the UI customization page.
            if (AndroidNavigationService.GetParameters(Intent).TryGetValue("goToCusto", out var goToCusto)
                && bool.TryParse(goToCusto, out var isGoToCusto) && isGoToCusto)
            {
                _viewPager.SetCurrentItem(UiCustomizationPageIndex, false);
            }
        }

        protected override void OnResume()
        {
            RotationHelper.SetRotationPreferences(this);
            base.OnResume();
        }

        /// <summary>
        /// Leaving the page tells the user when a change only shows after a restart.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            ViewModel?.OnNavigatedFromAsync(PageNavigationMode.Back).FireAndForgetSafeAsync();
        }

        /// <summary>
        /// The file chooser the backup page started (DroidBackupAndRestoreService) answers here: the chosen
        /// settings file (its content URI) is handed to the restore, which reads it and shows its own toasts.
        /// A cancelled chooser gives no file and nothing happens. The database backup has no restore to
        /// complete, so its request code is not taken.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            var chosenFile = data?.Data?.ToString();
            if (resultCode != Result.Ok || string.IsNullOrEmpty(chosenFile))
                return;

            if (requestCode == DroidBackupAndRestoreService.FILE_CHOOSER_SETTINGS_REQUEST_CODE)
            {
                ServiceLocator.Resolve<IBackupAndRestoreService>().CompleteRestoreSettingsProcessAsync(chosenFile).FireAndForgetSafeAsync();
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Up is the only item: it closes the page.
            Finish();
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// The five settings pages, in this order; the titles are the pages' headers.
        /// </summary>
        private class SettingsPagerAdapter : FragmentPagerAdapter
        {
            public SettingsPagerAdapter(FragmentManager fm) : base(fm)
            {
            }

            public override int Count => 5;

            public override Fragment GetItem(int position)
            {
                switch (position)
                {
                    case 0:
                        return new Settings_0_Display();
                    case UiCustomizationPageIndex:
                        return new Settings_1_UiCustomization();
                    case 2:
                        return new Settings_2_Notifications();
                    case 3:
                        return new Settings_3_Various();
                    default:
                        return new Settings_4_BackupAndRestore();
                }
            }

            public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
            {
                var title = position switch
                {
                    0 => Translations.Settings_MainDisplayHeader_Header,
                    UiCustomizationPageIndex => Translations.Settings_MainUiCustomizationHeader_Header,
                    2 => Translations.Settings_ToastNotificationsHeader_Text,
                    3 => Translations.Settings_Other_Header,
                    _ => Translations.Settings_BackupAndRestoreTabHeader,
                };
                return new Java.Lang.String(title?.ToUpperInvariant() ?? string.Empty);
            }
        }
    }
}
