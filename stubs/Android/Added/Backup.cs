// Stands in for the Android API members the backup and restore jobs need and the other stand-in files lack:
// - the result of an activity started for a result that another app answers (a file chooser, GET_CONTENT in a
//   chooser): Activity.OnActivityResult. No app plays the chooser on the stand-in, so a test (or a device program)
//   gives the user's answer with
//       StandInScreen.AnswerForResult(Result.Ok, new Intent().SetData(Android.Net.Uri.Parse("content://AUTHORITY/NAME")));
//   and then pumps the main thread (Phone.Settle/Do): the activity that made the last request still unanswered gets
//   OnActivityResult with that request's code, on the main thread, as when the chooser closes. Result.Canceled with
//   a null intent is the user backing out of the chooser. Requests that name one of the app's activities are not
//   waiting here (the stand-in does not model results between the app's own activities).
// - the opening of a content:// URI (ContentResolver.OpenInputStream): the app's ContentProvider declared for the
//   URI's authority ([ContentProvider]) is created and its OpenFile gives the file, as for the app a backup is
//   shared with, or the app itself reading back a chosen file it serves.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    public partial class Activity
    {
        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
        }

        internal void StandInCallOnActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
    }

    public static partial class StandInScreen
    {
        static readonly List<(Activity Activity, int RequestCode, Intent Intent)> _waitingForResult = new List<(Activity, int, Intent)>();

        /// <summary>Stand-in only: the intents started for a result that another app answers and that are not answered yet, oldest first.</summary>
        public static IReadOnlyList<Intent> WaitingForResult
        {
            get
            {
                lock (_waitingForResult)
                {
                    return _waitingForResult.Select(w => w.Intent).ToList();
                }
            }
        }

        /// <summary>Called by Activity.StartActivityForResult: a request another app answers waits for AnswerForResult.</summary>
        internal static void WaitForResult(Activity activity, Intent intent, int requestCode)
        {
            if (activity == null || intent == null || requestCode < 0
                || intent.ComponentType != null && typeof(Activity).IsAssignableFrom(intent.ComponentType))
            {
                return;
            }
            lock (_waitingForResult)
            {
                _waitingForResult.Add((activity, requestCode, intent));
            }
        }

        /// <summary>
        /// Stand-in only: the user answers the last request started for a result (a file chooser: data holds the chosen
        /// URI); the activity that asked gets OnActivityResult on the main thread. Throws when nothing waits.
        /// </summary>
        public static void AnswerForResult(Result resultCode, Intent data)
        {
            (Activity Activity, int RequestCode, Intent Intent) request;
            lock (_waitingForResult)
            {
                if (_waitingForResult.Count == 0)
                {
                    throw new InvalidOperationException("no activity waits for a result");
                }
                request = _waitingForResult[_waitingForResult.Count - 1];
                _waitingForResult.RemoveAt(_waitingForResult.Count - 1);
            }
            StandInLog.Add("result", "request " + request.RequestCode + ": " + resultCode + (data != null ? " " + data.Describe() : string.Empty), data);
            MainThread.Post(() =>
            {
                if (request.Activity.StandInState != ActivityState.Destroyed)
                {
                    request.Activity.StandInCallOnActivityResult(request.RequestCode, resultCode, data);
                }
            });
        }
    }
}

namespace Android.Content
{
    public abstract partial class ContentResolver
    {
        /// <summary>Opens content://AUTHORITY/... through the app's ContentProvider declared for that authority.</summary>
        static Stream StandInOpenContent(Android.Net.Uri uri)
        {
            var text = uri.ToString();
            var rest = text.Substring("content://".Length);
            var slash = rest.IndexOf('/');
            var authority = slash >= 0 ? rest.Substring(0, slash) : rest;
            var type = ProviderTypes().FirstOrDefault(t => t.GetCustomAttribute<ContentProviderAttribute>().Authorities?.Contains(authority) == true)
                ?? throw new Java.IO.FileNotFoundException("No content provider: " + text);
            var provider = (ContentProvider)Activator.CreateInstance(type, nonPublic: true);
            provider.OnCreate();
            var descriptor = provider.OpenFile(uri, "r") ?? throw new Java.IO.FileNotFoundException(text);
            return File.OpenRead(descriptor.Path);
        }

        static IEnumerable<Type> ProviderTypes() => Android.Content.PM.StandInPackageManager.LoadedTypes()
            .Where(type => typeof(ContentProvider).IsAssignableFrom(type) && !type.IsAbstract && type.GetCustomAttribute<ContentProviderAttribute>() != null);
    }
}
