/*
 * Handles the Android side of backup and restore: sharing a backup file through the system chooser
 * and letting the user pick a file to restore from. A shared file is exposed as a content URI
 * built from the app's file content provider, with read permission granted to the receiving app.
 * Restore pickers are started on the current activity with distinct request codes, which keeps a
 * settings pick apart from a database pick in the activity result.
 */
using System;
using System.IO;
using Android.Content;
using Android.Net;
using Android.Runtime;
using MIROVIA;
using MIROVIA.Core.Infra;
using MIROVIA.i18n;
using AppAndroid = Android.App.Application;
using Uri = Android.Net.Uri;

namespace com.lorvavex.mirovia.Services
{
    public class DroidBackupAndRestoreService : BackupAndRestoreServiceBase
    {
        //And we must save a name for the request, we will use an integer, for example:
        public const int FILE_CHOOSER_SETTINGS_REQUEST_CODE = 445;

        /// <summary>
        /// This value differs from the settings request code, so the two kinds of restore pick can
        /// be told apart in the activity result.
        /// </summary>
        public const int FILE_CHOOSER_DATABASE_REQUEST_CODE = 446;

        /// <summary>
        /// Only the escaped file name is kept, so "/data/x/backups/a b.db" becomes CONTENT_URI plus
        /// "/a%20b.db" and the directory is dropped. The method returns null for a null or empty
        /// path, or when building the URI throws.
        /// </summary>
        private Uri GenerateContentProvideUri(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }

            string imageName = Path.GetFileName(url);
            Uri imageUri = null;
            try
            {
                imageUri = Uri.WithAppendedPath(Infra.FileContentProvider.CONTENT_URI, System.Uri.EscapeDataString(imageName));
            }
            catch (Exception exception)
            {
                exception.WriteLineIfDebuggerAttached();
            }

            return imageUri;
        }

        protected override void ShareFile(string title, string completeFileName, string mimeType = "*/*")
        {

            var imageUri = GenerateContentProvideUri(completeFileName);

            var sharingIntent = new Intent();
            sharingIntent.SetFlags(ActivityFlags.ClearTop);
            sharingIntent.SetFlags(ActivityFlags.NewTask);

            sharingIntent.SetAction(Intent.ActionSend);
            sharingIntent.SetType(mimeType);
            sharingIntent.PutExtra(Intent.ExtraStream, imageUri);
            // This flag lets the app chosen in the chooser read the content URI without holding
            // its own storage permission.
            sharingIntent.AddFlags(ActivityFlags.GrantReadUriPermission);

            var chooserIntent = Intent.CreateChooser(sharingIntent, title);

            chooserIntent.SetFlags(ActivityFlags.ClearTop);
            chooserIntent.SetFlags(ActivityFlags.NewTask);

            AppAndroid.Context.StartActivity(chooserIntent);
        }

        public override void StartRestoreSettingsProcess()
        {
            var intent = new Intent(Intent.ActionGetContent);
            intent.SetType("*/*");
            intent.AddCategory(Intent.CategoryOpenable);
            // The settings and database pickers differ only in request code; both use the settings
            // chooser title.
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.StartActivityForResult(Intent.CreateChooser(intent, Translations.RestoreSettings_ChooserTitle), FILE_CHOOSER_SETTINGS_REQUEST_CODE);
        }

        public void StartRestoreDatabaseProcess()
        {
            var intent = new Intent(Intent.ActionGetContent);
            intent.SetType("*/*");
            intent.AddCategory(Intent.CategoryOpenable);
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.StartActivityForResult(Intent.CreateChooser(intent, Translations.RestoreSettings_ChooserTitle), FILE_CHOOSER_DATABASE_REQUEST_CODE);
        }
    }
}
