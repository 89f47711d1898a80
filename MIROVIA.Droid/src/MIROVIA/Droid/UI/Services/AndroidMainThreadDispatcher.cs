/*
 * Runs an action on the Android application's synchronization context: inline when the caller is
 * already on it, otherwise posted to run later, and returns true either way.
 */
using Android.App;
using System;
using System.Threading;
using MIROVIA.Core;

namespace MIROVIA.Droid.UI.Services;
public class AndroidMainThreadDispatcher : IMainThreadDispatcher
{
    public bool RequestMainThreadAction(Action action)
    {
        if (Application.SynchronizationContext == SynchronizationContext.Current)
        {
            action();
        }
        else
        {
            Application.SynchronizationContext.Post(ignored =>
            {
                action();
            }, null);
        }

        return true;
    }
}
