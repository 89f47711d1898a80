using System.IO;
using Android.Content;
using Android.Database;
using Android.OS;
using Uri = Android.Net.Uri;

namespace com.lorvavex.mirovia.Infra
{
    /// <summary>
    /// Serves, read-only, the files the app exports (settings and database backups, in the cache
    /// folder "backups") to the app the user shares them with: content://AUTHORITY/FILE_NAME.
    /// </summary>
    [ContentProvider(new[] { Authority }, Exported = false, GrantUriPermissions = true)]
    public class FileContentProvider : ContentProvider
    {
        public const string Authority = "com.lorvavex.mirovia.fileprovider";

        private const string SharedFolderName = "backups";

        public static Uri CONTENT_URI { get; } = Uri.Parse("content://" + Authority);

        public override bool OnCreate()
        {
            return true;
        }

        public override ParcelFileDescriptor OpenFile(Uri uri, string mode)
        {
            // Only the last segment is used, so a URI cannot reach outside the shared folder.
            var fileName = Path.GetFileName(System.Uri.UnescapeDataString(uri?.ToString() ?? string.Empty));
            var folder = new Java.IO.File(Context.CacheDir, SharedFolderName);
            var file = new Java.IO.File(folder, fileName);
            if (string.IsNullOrEmpty(fileName) || !file.Exists())
            {
                throw new Java.IO.FileNotFoundException(uri?.ToString());
            }

            return ParcelFileDescriptor.Open(file, ParcelFileMode.ReadOnly);
        }

        public override string GetType(Uri uri)
        {
            return "*/*";
        }

        public override ICursor Query(Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            return null;
        }

        public override Uri Insert(Uri uri, ContentValues values)
        {
            return null;
        }

        public override int Delete(Uri uri, string selection, string[] selectionArgs)
        {
            return 0;
        }

        public override int Update(Uri uri, ContentValues values, string selection, string[] selectionArgs)
        {
            return 0;
        }
    }
}
