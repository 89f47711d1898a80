using System.Diagnostics;
using MIROVIA;
using MIROVIA.Common;

namespace System.Threading.Tasks
{
    public static class TaskUtilities
    {
        /// <summary>
        /// Runs a task without awaiting it: an exception is logged and handed to onError instead of being lost or crashing the app.
        /// </summary>
        public static async void FireAndForgetSafeAsync(this Task task, Action<Exception> onError = null)
        {
            try
            {
                await task.ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                ex.WriteLineIfDebuggerAttached();
                onError?.Invoke(ex);
                try
                {
                    ex.RecordExceptionForAnalytic(nameof(TaskUtilities), nameof(FireAndForgetSafeAsync));
                }
                catch (Exception logEx)
                {
                    Debug.WriteLine(logEx);
                }
            }
        }
    }
}
