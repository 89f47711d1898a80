// Stand-in for the Google Mobile Ads binding (Android.Gms.Ads, Android.Gms.Common): no ad ever loads; LoadAd reports a failure to the listener from the main-thread queue.
using System;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;

namespace Android.Gms.Ads
{
    public partial class MobileAds : Java.Lang.Object
    {
        MobileAds()
        {
        }

        public static void Initialize(Context context)
        {
        }
    }

    public partial class AdRequest : Java.Lang.Object
    {
        AdRequest()
        {
        }

        public partial class Builder : Java.Lang.Object
        {
            public Builder()
            {
            }

            public virtual AdRequest Build() => new AdRequest();
        }
    }

    public partial class AdSize : Java.Lang.Object
    {
        readonly int _heightDp;

        AdSize(int heightDp)
        {
            _heightDp = heightDp;
        }

        /// <summary>
        /// Here the banner is always 50 dp tall, whatever the width; the Mobile Ads SDK derives the
        /// adaptive height from the width and the device.
        /// </summary>
        public static AdSize GetCurrentOrientationAnchoredAdaptiveBannerAdSize(Context context, int width) => new AdSize(50);

        public virtual int GetHeightInPixels(Context context)
        {
            return (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, _heightDp, context?.Resources.DisplayMetrics);
        }
    }

    public partial class AdError : Java.Lang.Object
    {
        internal AdError(int code, string message)
        {
            Code = code;
            Message = message;
        }

        public int Code { get; }

        public string Message { get; }

        public override string ToString() => Message;
    }

    public sealed partial class LoadAdError : AdError
    {
        internal LoadAdError(int code, string message)
            : base(code, message)
        {
        }
    }

    public abstract partial class AdListener : Java.Lang.Object
    {
        protected AdListener()
        {
        }

        public virtual void OnAdLoaded()
        {
        }

        public virtual void OnAdFailedToLoad(LoadAdError p0)
        {
        }
    }

    public abstract partial class BaseAdView : ViewGroup
    {
        internal BaseAdView(Context context)
            : base(context)
        {
        }

        public virtual AdListener AdListener { get; set; }

        public virtual AdSize AdSize { get; set; }

        public virtual string AdUnitId { get; set; }

        public virtual void LoadAd(AdRequest adRequest)
        {
            MainThread.Post(() => AdListener?.OnAdFailedToLoad(new LoadAdError(3, "No fill: the stand-in device shows no ads.")));
        }

        public virtual void Pause()
        {
        }

        public virtual void Resume()
        {
        }
    }

    public sealed partial class AdView : BaseAdView
    {
        public AdView(Context context)
            : base(context)
        {
        }
    }
}

namespace Android.Gms.Common
{
    public partial class Feature : Java.Lang.Object
    {
        public Feature(string name, long version)
        {
        }
    }
}
