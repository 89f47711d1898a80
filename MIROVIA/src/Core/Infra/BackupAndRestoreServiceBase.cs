/*
 * Backs up and restores app data as GZip-compressed files. ExportSettingsAsync serializes the live
 * settings singleton to JSON, and ExportDatabaseAsync copies the database file. Both write to a
 * temp file and then pass its local path to the platform-specific ShareFile.
 * CompleteRestoreSettingsProcessAsync reads a settings file in the export format into a separate
 * settings object. It then copies that object's instance property values onto the live singleton,
 * skipping names in the exclusion lists and names gated by purchases. Starting the restore is left
 * to subclasses through StartRestoreSettingsProcess.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using MIROVIA.Common;
using MIROVIA.Core.Common;
using MIROVIA.Core.ViewModels;
using MIROVIA.Core.ViewModels.Settings;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;

namespace MIROVIA.Core.Infra
{
    public abstract class BackupAndRestoreServiceBase : IBackupAndRestoreService
    {
        /// <summary>
        /// Property names listed here are never copied from a backup, whatever the user has
        /// purchased.
        /// </summary>
        private static readonly string[] PropertiesExcludedFromSettingsRestoration =
        {
                nameof(LocalSettingsService.IAP_LastSeenComboPrice),
                nameof(LocalSettingsService.IAP_LastSeenCalendarSyncPrice),
                nameof(LocalSettingsService.IAP_LastSeenComboSubscriptionPrice),
                nameof(LocalSettingsService.IAP_LastSeenRemoveAdsPrice),
                nameof(LocalSettingsService.IAP_LastSeenThankYouPrice),
                nameof(LocalSettingsService.IAP_LastSeenUICustomizePrice),
                nameof(LocalSettingsService.PricesRetrievedOnce),
                nameof(LocalSettingsService.IsDebugEnabled),
                nameof(LocalSettingsService.ChangeLog_LastSeenVersion),
                nameof(LocalSettingsService.ChangeLog_IsNewVersionToDisplay),
                nameof(LocalSettingsService.ChangeLog_VersionDelta),
                nameof(LocalSettingsService.ChangeLog_iOS_LastSeenVersion),
                nameof(LocalSettingsService.ChangeLog_iOS_IsNewVersionToDisplay),
                nameof(LocalSettingsService.ChangeLog_iOS_VersionDelta),
                nameof(LocalSettingsService.ForceAppGroupId),
                nameof(LocalSettingsService.IsDebugEnabled),
                nameof(LocalSettingsService.Technical_LastSeenTechnicalVersion),
        };

        /// <summary>
        /// Calendar_SyncEnabled is restored only when the purchase manager reports
        /// ShouldLetYouSyncCalendar.
        /// </summary>
        private static readonly string[] PropertiesExcludedFromSettingsRestorationIfCalendarSyncNotBuyed =
        {
                nameof(LocalSettingsService.Calendar_SyncEnabled),
        };

        /// <summary>
        /// These names are restored only when the purchase manager reports ShouldLetYouCustomizeUI.
        /// </summary>
        private static readonly string[] PropertiesExcludedFromSettingsRestorationIfUICustomizationNotBuyed =
        {
                nameof(LocalSettingsService.IAP_LastSeenComboPrice),
                nameof(LocalSettingsService.IAP_LastSeenCalendarSyncPrice),
                nameof(LocalSettingsService.IAP_LastSeenComboSubscriptionPrice),
                nameof(LocalSettingsService.IAP_LastSeenRemoveAdsPrice),
                nameof(LocalSettingsService.IAP_LastSeenThankYouPrice),
                nameof(LocalSettingsService.IAP_LastSeenUICustomizePrice),
                nameof(LocalSettingsService.PricesRetrievedOnce),
        };

        /// <summary>
        /// Platform hook that hands the finished temp file to the user with the given title and
        /// MIME type.
        /// </summary>
        protected abstract void ShareFile(string title, string completeFileName, string mimeType);

        public abstract void StartRestoreSettingsProcess();

        /// <summary>
        /// Expects a GZip-compressed UTF-8 JSON file, as written by ExportSettingsAsync.
        /// </summary>
        public async Task CompleteRestoreSettingsProcessAsync(string absolutePathToFile)
        {
            try
            {
                // The toast is fired without awaiting, so the restore continues while it shows.
                ServiceLocator.Resolve<IMessageService>().DisplayToastAsync(Translations.Restore_FileReceivedToast).FireAndForgetSafeAsync();

                string gzipDecompressedJson;
                // The nested usings dispose the reader, then the GZip stream, then the source
                // stream.
                using (Stream compresssedStream = await ServiceLocator.Resolve<IFilesService>().OpenContentUriFileAsync(absolutePathToFile))
                using (var decompressionStream = new GZipStream(compresssedStream, CompressionMode.Decompress))
                using (var decompressedReader = new System.IO.StreamReader(decompressionStream))
                {
                    // The whole decompressed JSON is read into memory before deserializing.
                    gzipDecompressedJson = await decompressedReader.ReadToEndAsync();
                }

                var        originalSettings         = LocalSettingsService.Instance;
                // Deserializing into a separate instance leaves the live settings untouched until
                // properties are copied one by one below.
                var        currentFileSettings      = JsonConvert.DeserializeObject<LocalSettingsService>(gzipDecompressedJson);

                // Walks every public property of the settings type and keeps only the instance
                // ones that pass all three name checks.
                foreach (PropertyInfo classSettingsProperty in typeof(LocalSettingsService).GetProperties())
                {
                    if (!classSettingsProperty.GetMethod.IsStatic && !PropertiesExcludedFromSettingsRestoration.Contains(classSettingsProperty.Name))
                    {
                        if (!PropertiesExcludedFromSettingsRestorationIfUICustomizationNotBuyed.Contains(classSettingsProperty.Name) || ServiceLocatorMirovia.InAppPurchaseManager.ShouldLetYouCustomizeUI)
                        {
                            if (!PropertiesExcludedFromSettingsRestorationIfCalendarSyncNotBuyed.Contains(classSettingsProperty.Name) || ServiceLocatorMirovia.InAppPurchaseManager.ShouldLetYouSyncCalendar)
                            {
                                object originalPropValue = classSettingsProperty.GetMethod.Invoke(originalSettings, null);
                                object newPropValue      = classSettingsProperty.GetMethod.Invoke(currentFileSettings, null);

                                // Skips values that are the same reference or equal by Equals, so
                                // setters run only for values that changed.
                                if (newPropValue != originalPropValue && !originalPropValue.Equals(newPropValue))
                                {
                                    // The value is written onto the live singleton through its
                                    // setter.
                                    classSettingsProperty.SetMethod.Invoke(originalSettings, new object[] { newPropValue });
                                }
                            }
                        }
                    }
                }

                ServiceLocator.Resolve<IMessageService>().DisplayToastAsync(Translations.Restore_CompleteToast).FireAndForgetSafeAsync();
            }
            catch (Exception ex)
            {
                // Any failure in reading, decompressing, deserializing or copying ends here.
                // Properties already copied before the failure stay on the live settings.
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(BackupAndRestoreServiceBase), nameof(CompleteRestoreSettingsProcessAsync));
                ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(ex).FireAndForgetSafeAsync();
            }
        }

        public async Task ExportSettingsAsync()
        {
            var filesService = ServiceLocator.Resolve<IFilesService>();
            // Serializes the whole live settings instance, including the names that a restore
            // would skip.
            var json     = JsonConvert.SerializeObject(LocalSettingsService.Instance);
            var fileContentUtf = System.Text.Encoding.UTF8.GetBytes(json);

            // The timestamp is precise to the minute, and the first four hex characters of a new
            // GUID keep two exports in the same minute from sharing a name.
            string fileName = "TvShowsTracker_" + DateTime.Now.ToString("yyyyMMddHHmm") + "_" + Guid.NewGuid().ToString("N").Substring(0, 4) + ".tvstsettings";

            // The GZip stream must be disposed, which writes its final block, before the file is
            // shared below.
            using (var file = await filesService.OpenTempFileAsync(fileName))
            using (var compressionStream = new GZipStream(file, CompressionMode.Compress))
            {
                await compressionStream.WriteAsync(fileContentUtf);
                await compressionStream.FlushAsync();
            }

            var completeLocalPath = filesService.GetLocalPathForTempFileName(fileName);
            ShareFile("Podcast Tracker settings backup", completeLocalPath, "application/octet-stream");
        }

        public async Task ExportDatabaseAsync()
        {
            var filesService = ServiceLocator.Resolve<IFilesService>();
            var pathToDb       = await StandardQueryBase.GetPathToDbAsync(true);

            string fileName = "TvShowsTracker_" + DateTime.Now.ToString("yyyyMMddHHmm") + "_" + Guid.NewGuid().ToString("N").Substring(0, 4) + ".tvstbackup";

            // The database is opened read-only with FileShare.Read, so other readers may open it
            // but writers are refused during the copy.
            using (var dbFile = File.Open(pathToDb, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (var file = await filesService.OpenTempFileAsync(fileName))
            using (var compressionStream = new GZipStream(file, CompressionMode.Compress))
            {
                // The copy is synchronous, and the whole file is streamed into the compressor.
                dbFile.CopyTo(compressionStream);
                await compressionStream.FlushAsync();
            }

            var completeLocalPath = filesService.GetLocalPathForTempFileName(fileName);
            ShareFile("Podcast Tracker FULL backup", completeLocalPath, "application/octet-stream");
        }
    }
}
