using System;
using System.Threading.Tasks;
using Android.OS;
using Android.Views;
using Android.Widget;
using MIROVIA.Core.Infra;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;

namespace MIROVIA.Droid.UI.Views.Settings
{
    /// <summary>
    /// Settings page for backups: export the settings (.tvstsettings) or the database (.tvstbackup), each shared
    /// through the system's share chooser, and restore the settings from a chosen file. The restore only starts the
    /// file chooser; the chosen file comes back to SettingsView.OnActivityResult, which completes it.
    /// </summary>
    public class Settings_4_BackupAndRestore : global::AndroidX.Fragment.App.Fragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = inflater.Inflate(Resource.Layout.fragment_settings_backup_and_restore, null);

            view.FindViewById<TextView>(Resource.Id.Settings_Backup_HeaderText).Text = Translations.Settings_ExportHeaderText.ToUpperInvariant();

            SetUpButton(view, Resource.Id.Settings_Backup_ExportSettingsButton, Translations.Settings_Various_ExportSettings, "ExportSettings",
                        service => service.ExportSettingsAsync());
            SetUpButton(view, Resource.Id.Settings_Backup_ExportDatabaseButton, Translations.Settings_Various_ExportDatabase, "ExportDatabase",
                        service => service.ExportDatabaseAsync());
            SetUpButton(view, Resource.Id.Settings_Backup_RestoreSettingsButton, Translations.Settings_RestoreSettingsButtonTitle, "RestoreSettings",
                        service =>
                        {
                            service.StartRestoreSettingsProcess();
                            return Task.CompletedTask;
                        });

            return view;
        }

        /// <summary>
        /// A text button that runs the backup service's action; a failure is shown in an error toast rather than
        /// lost, as the export runs without being awaited.
        /// </summary>
        private static void SetUpButton(View view, int id, string text, string analyticsName, Func<IBackupAndRestoreService, Task> action)
        {
            var button = view.FindViewById<TextView>(id);
            button.Text = text.ToUpperInvariant();
            button.Clickable = true;
            button.Click += (_, __) =>
            {
                ServiceLocatorMirovia.AnalyticsService.SendAction("settings", analyticsName);
                Task task;
                try
                {
                    task = action(ServiceLocator.Resolve<IBackupAndRestoreService>());
                }
                catch (Exception ex)
                {
                    task = Task.FromException(ex);
                }
                task.FireAndForgetSafeAsync(ex => ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(ex).FireAndForgetSafeAsync());
            };
        }
    }
}
