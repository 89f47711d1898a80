using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Net;
using Plugin.CurrentActivity;
using MIROVIA.Core.Infra;
using Uri = Android.Net.Uri;

namespace com.lorvavex.mirovia.Services
{
    public class DroidFilesService : IFilesService
    {
        private const string SUB_FOLDER_NAME = "downloads";
        private const string CACHE_FOLDER_NAME = "backups";


        public Task<FileStream> OpenTempFileAsync(string fileName)
        {
            string cachedFilesPath = Application.Context.CacheDir.AbsolutePath;
            Directory.CreateDirectory(Path.Combine(cachedFilesPath, CACHE_FOLDER_NAME));

            // FileMode.Create truncates an existing file of the same name, and FileShare.Read lets
            // other readers open the file while this stream is held. The file is opened
            // synchronously and wrapped in an already completed task.
            return Task.FromResult(File.Open(Path.Combine(cachedFilesPath, CACHE_FOLDER_NAME, fileName), FileMode.Create, FileAccess.ReadWrite, FileShare.Read));
        }

        public string GetLocalPathForTempFileName(string fileName)
        {
            string cachedFilesPath = Application.Context.CacheDir.AbsolutePath;
            Directory.CreateDirectory(Path.Combine(cachedFilesPath, CACHE_FOLDER_NAME));

            return Path.Combine(cachedFilesPath, CACHE_FOLDER_NAME, fileName);
        }

        public async Task<Stream> OpenContentUriFileAsync(string fileName)
        {
            var ms = new MemoryStream();
            if (!fileName.StartsWith("content://", StringComparison.InvariantCultureIgnoreCase))
            {
                using (var fileStream = File.OpenRead(fileName))
                {
                    await fileStream.CopyToAsync(ms).ConfigureAwait(false);
                    await fileStream.FlushAsync();

                    // The copy is rewound so callers read from the start; the caller owns the
                    // returned stream and must dispose it.
                    ms.Seek(0, SeekOrigin.Begin);
                }

                return ms;
            }

            var contentUri = Uri.Parse(fileName);

            using (var streamContentResolver = CrossCurrentActivity.Current.Activity.ContentResolver?.OpenInputStream(contentUri))
            {
                await streamContentResolver.CopyToAsync(ms).ConfigureAwait(false);
                await streamContentResolver.FlushAsync();

                ms.Seek(0, SeekOrigin.Begin);
            }

            return ms;
        }
    }
}
