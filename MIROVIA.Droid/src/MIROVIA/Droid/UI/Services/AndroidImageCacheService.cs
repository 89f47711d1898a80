/*
 * Preloads remote images through Picasso and reports completion as a task. Each method wraps a
 * TaskCompletionSource in a FetchCallback and starts a Picasso fetch that neither reads nor fills
 * the memory cache. The callback completes the task with the requested URL on success and on error
 * alike. Only an exception thrown while building or starting the request faults the task.
 */
using System;
using System.Threading.Tasks;
using Java.Lang;
using Square.Picasso;
using MIROVIA.Common;
using MIROVIA.Core.Infra;


namespace MIROVIA.Droid.UI.Services
{
    public class AndroidImageCacheService : IImageCacheService
    {
        public AndroidImageCacheService()
        {
        }

        public Task<string> RetrieveLocalPathIgnoringExpirationAsync(string url)
        {
            var tcs = new TaskCompletionSource<string>();
            try
            {
                var picassoInstance = Picasso.Get();
                FetchCallback? fetchCallback = new FetchCallback(tcs, url);

                picassoInstance
                    .Load(url)
                    .MemoryPolicy(MemoryPolicy.NoCache, [MemoryPolicy.NoStore])
                    .Fetch(fetchCallback);
            }
            catch (System.Exception ex)
            {
                tcs.TrySetException(ex);
            }

            return tcs.Task;
        }

        /// <summary>
        /// This is the same fetch with a priority added. The returned Task is non-generic, but the
        /// underlying task still completes with the URL.
        /// </summary>
        public Task RetrieveLocalPathAsync(string url, bool highPriority = false)
        {
            var tcs = new TaskCompletionSource<string>();
            try
            {
                var picassoInstance = Picasso.Get();
                FetchCallback? fetchCallback = new FetchCallback(tcs, url);

                picassoInstance
                    .Load(url)
                    .Priority(highPriority ? Picasso.Priority.High : Picasso.Priority.Low)
                    .MemoryPolicy(MemoryPolicy.NoCache, [MemoryPolicy.NoStore])
                    .Fetch(fetchCallback);
            }
            catch (System.Exception ex)
            {
                tcs.TrySetException(ex);
            }

            return tcs.Task;
        }
    }

    public class FetchCallback : Java.Lang.Object, ICallback
    {
        private readonly TaskCompletionSource<string> _tcs;
        private readonly string _url;
        public FetchCallback(TaskCompletionSource<string> tcs, string url)
        {
            _tcs = tcs;
            _url = url;
        }


        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        public void OnSuccess()
        {
            // TrySetResult ignores a second completion instead of throwing.
            _tcs.TrySetResult(_url);
        }

        public void OnError(Java.Lang.Exception? p0)
        {
            // An error also completes with the URL, so callers cannot tell a failed download from
            // a successful one by the result.
            _tcs?.TrySetResult(_url);
        }
    }
}
