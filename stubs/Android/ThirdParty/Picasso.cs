// Stand-in for the Picasso image loader (Square.Picasso, Square.OkHttp3) binding: nothing is downloaded; Into records the URL on the ImageView (ImageView.StandInImageUrl).
using System;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Widget;

namespace Square.Picasso
{
    public partial interface ICallback : IJavaObject
    {
        void OnSuccess();

        void OnError(Java.Lang.Exception e);
    }

    public partial interface ITransformation : IJavaObject
    {
        string Key { get; }

        Bitmap Transform(Bitmap source);
    }

    public sealed partial class MemoryPolicy : Java.Lang.Enum
    {
        MemoryPolicy(string name)
            : base(name)
        {
        }

        public static MemoryPolicy NoCache { get; } = new MemoryPolicy("NO_CACHE");

        public static MemoryPolicy NoStore { get; } = new MemoryPolicy("NO_STORE");
    }

    public partial class Picasso : Java.Lang.Object
    {
        static readonly Picasso _instance = new Picasso();

        Picasso()
        {
        }

        public static Picasso Get() => _instance;

        /// <summary>As in Picasso, a null path loads nothing (the placeholder is shown) and an empty one is refused.</summary>
        public virtual RequestCreator Load(string path)
        {
            if (path != null && path.Trim().Length == 0)
            {
                throw new ArgumentException("Path must not be empty.", nameof(path));
            }
            return new RequestCreator(path, 0);
        }

        public virtual RequestCreator Load(int resourceId)
        {
            if (resourceId == 0)
            {
                throw new ArgumentException("Resource ID must not be zero.", nameof(resourceId));
            }
            return new RequestCreator(null, resourceId);
        }

        /// <summary>
        /// This does nothing. Into finishes at once in this stub, so no request is left to cancel,
        /// whereas Picasso drops the request pending for the view.
        /// </summary>
        public virtual void CancelRequest(ImageView view)
        {
        }

        public virtual void CancelTag(Java.Lang.Object tag)
        {
        }

        public sealed partial class Priority : Java.Lang.Enum
        {
            Priority(string name)
                : base(name)
            {
            }

            public static Priority Low { get; } = new Priority("LOW");

            public static Priority High { get; } = new Priority("HIGH");
        }
    }

    public partial class RequestCreator : Java.Lang.Object
    {
        readonly string _url;
        readonly int _resourceId;
        int _placeholder;

        internal RequestCreator(string url, int resourceId)
        {
            _url = url;
            _resourceId = resourceId;
        }

        /// <summary>
        /// These options are ignored, and each returns the same creator. Picasso would fit, resize,
        /// cache, prioritize, tag and transform the loaded image, and would show the error drawable
        /// when loading fails.
        /// </summary>
        public virtual RequestCreator CenterInside() => this;

        public virtual RequestCreator Fit() => this;

        public virtual RequestCreator Error(int errorResId) => this;

        public virtual RequestCreator MemoryPolicy(MemoryPolicy policy, params MemoryPolicy[] additional) => this;

        public virtual RequestCreator Priority(Picasso.Priority priority) => this;

        public virtual RequestCreator Resize(int targetWidth, int targetHeight) => this;

        public virtual RequestCreator Tag(Java.Lang.Object tag) => this;

        public virtual RequestCreator Transform(ITransformation transformation) => this;

        public virtual RequestCreator Placeholder(int placeholderResId)
        {
            _placeholder = placeholderResId;
            return this;
        }

        /// <summary>A 1x1 bitmap that remembers the URL; null when nothing was asked for.</summary>
        public virtual Bitmap Get()
        {
            return _url == null && _resourceId == 0 ? null : new Bitmap(1, 1, Bitmap.Config.Argb8888, _url);
        }

        /// <summary>Reports success from the main-thread queue.</summary>
        public virtual void Fetch(ICallback callback)
        {
            if (callback != null)
            {
                MainThread.Post(callback.OnSuccess);
            }
        }

        public virtual void Into(ImageView target)
        {
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target), "Target must not be null.");
            }
            target.StandInImageUrl = _url;
            // Nothing is loaded. Load(7).Into(v) records resource 7, and
            // Load(null).Placeholder(5).Into(v) records 5. A URL load records its URL and resource
            // 0, with no placeholder shown first as in Picasso.
            target.StandInImageResource = _url == null && _resourceId == 0 ? _placeholder : _resourceId;
        }
    }
}

namespace Square.OkHttp3
{
    public sealed partial class Cache : Java.Lang.Object
    {
        internal Cache()
        {
        }
    }

    public partial class OkHttpClient : Java.Lang.Object
    {
        public OkHttpClient()
        {
        }

        public virtual Cache Cache() => null;
    }
}
