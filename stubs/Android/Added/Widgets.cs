// Stands in for the Android API members the widget jobs need and the other stand-in files lack: sending a pending intent
// (PendingIntent.Send, as a launcher does for a widget tap) with a fill-in intent merged in (Intent.FillIn).
using System;
using Android.Content;
using Android.OS;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1,
    }

    public sealed partial class PendingIntent
    {
        /// <summary>
        /// Sends a copy of the intent, with the given intent filled in unless the pending intent is immutable: an activity
        /// one starts it; a broadcast one reaches the receiver it names on the main thread, or is recorded in StandInLog.
        /// </summary>
        public void Send(Context context, Result code, Intent intent)
        {
            var sent = new Intent(Intent);
            if (intent != null && (Flags & PendingIntentFlags.Immutable) == 0)
            {
                sent.FillIn(intent, 0);
            }
            var type = sent.ComponentType;
            if (Kind != "broadcast")
            {
                Application.Context.StartActivity(sent);
            }
            else if (type != null && typeof(BroadcastReceiver).IsAssignableFrom(type) && !type.IsAbstract)
            {
                MainThread.Post(() => ((BroadcastReceiver)Activator.CreateInstance(type, nonPublic: true)).OnReceive(context ?? Application.Context, sent));
            }
            else
            {
                StandInLog.Add("intent", "broadcast " + sent.Describe(), sent);
            }
        }
    }
}

namespace Android.Content
{
    [Flags]
    public enum FillInFlags
    {
        Action = 1,
        Data = 2,
        Categories = 4,
        Package = 16,
    }

    public partial class Intent
    {
        public Intent(Intent o)
        {
            Action = o.Action;
            Data = o.Data;
            Type = o.Type;
            Package = o.Package;
            Flags = o.Flags;
            ComponentType = o.ComponentType;
            _categories.AddRange(o._categories);
            foreach (var extra in o._extras)
            {
                _extras[extra.Key] = extra.Value;
            }
        }

        /// <summary>
        /// Takes from other what this intent lacks (action, data and type, categories, package) or the flags ask to
        /// replace (the component stays); other's flags and extras are added.
        /// </summary>
        public virtual int FillIn(Intent other, FillInFlags flags)
        {
            int changed = 0;
            if (other.Action != null && (Action == null || (flags & FillInFlags.Action) != 0))
            {
                Action = other.Action;
                changed |= (int)FillInFlags.Action;
            }
            if ((other.Data != null || other.Type != null) && ((Data == null && Type == null) || (flags & FillInFlags.Data) != 0))
            {
                Data = other.Data;
                Type = other.Type;
                changed |= (int)FillInFlags.Data;
            }
            if (other._categories.Count > 0 && (_categories.Count == 0 || (flags & FillInFlags.Categories) != 0))
            {
                _categories.Clear();
                _categories.AddRange(other._categories);
                changed |= (int)FillInFlags.Categories;
            }
            if (other.Package != null && (Package == null || (flags & FillInFlags.Package) != 0))
            {
                Package = other.Package;
                changed |= (int)FillInFlags.Package;
            }
            Flags |= other.Flags;
            foreach (var extra in other._extras)
            {
                _extras[extra.Key] = extra.Value;
            }
            return changed;
        }
    }
}
