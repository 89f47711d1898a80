/*
 * Hosts a banner ad, or hides itself when the purchase manager reports that ads should be removed.
 * Init inflates the layout and, while ads are shown, weakly subscribes to ValueChanged and
 * initializes the ads SDK once per process. ManageVisibility builds the AdView and its listener on
 * first need, sizes them to an adaptive banner and loads an ad through Reload. It disposes the
 * AdView if ads are removed later. The nested listener swaps the placeholder text for the ad as
 * loads succeed or fail, and a tap opens the donation page only while no ad is displayed.
 */
using Android.Content;
using Android.Gms.Ads;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using MIROVIA.Common;
using MIROVIA.Helpers.WeakSubscription;
using MIROVIA.Helpers.IOC;
using MIROVIA.Helpers;
using MIROVIA.i18n;

namespace MIROVIA.Droid.UI.Views;

public class AdControl : LinearLayout
{
    public const string BannerIdWithMediation = "YOUR_BANNER_AD_UNIT_ID";
    public const string BannerIdToUse = BannerIdWithMediation;
    public const string InterstitialId = "YOUR_INTERSTITIAL_AD_UNIT_ID";
    public const string AppId = "YOUR_ADMOB_APP_ID";

    private AdView? _adView;
    private TextView? _adControlPlaceholder;
    private MiroviaAdListener? _adListener;
    /// <summary>
    /// Static, so MobileAds.Initialize runs at most once across all instances, and only when an
    /// instance starts while ads are not removed.
    /// </summary>
    private static bool _initialized;
    private bool _disposed;

    /// <summary>
    /// Resolved once, when the type is first used, and shared by every instance.
    /// </summary>
    private readonly static IInAppPurchaseManager _IaAppPurchaseManager = ServiceLocatorMirovia.InAppPurchaseManager;

    /// <summary>
    /// Created only when ads are not removed at Init time, so an instance built after ads were
    /// removed never hears ValueChanged.
    /// </summary>
    private WeakEventSubscription<IInAppPurchaseManager, EventArgs>? _valueChangeSubscription;

    public AdControl(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {
        Init();
    }
    public AdControl(Context context) : base(context)
    {
        Init();
    }
    public AdControl(Context context, IAttributeSet? attrs) : base(context, attrs)
    {
        Init();
    }
    public AdControl(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
    {
        Init();
    }
    public AdControl(Context context, IAttributeSet? attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
    {
        Init();
    }

    private bool _forceHide;
    public bool ForceHide
    {
        get
        {
            return _forceHide;
        }
        set
        {
            // ForceHide is honoured only in the branch where the AdView already exists; the first
            // ManageVisibility pass that creates the AdView does not change Visibility.
            _forceHide = value;
            ManageVisibility();
        }
    }

    public void Init()
    {
        Inflate(base.Context, Resource.Layout.AddControlLayout, this);
        if (!_IaAppPurchaseManager.ShouldRemoveAds)
        {
            _valueChangeSubscription = _IaAppPurchaseManager.WeakSubscribe(nameof(_IaAppPurchaseManager.ValueChanged), _IaAppPurchaseManager_ValueChanged);
            if (!_initialized)
            {
                _initialized = true;
                MobileAds.Initialize(base.Context);
            }
        }

        ManageVisibility();
    }

    /// <summary>
    /// The _disposed check keeps the handler from touching a disposed view. Exceptions are only
    /// logged, so they do not escape into the manager's event raise.
    /// </summary>
    private void _IaAppPurchaseManager_ValueChanged(object? sender, EventArgs e)
    {
        try
        {
            if (!_disposed)
            {
                ManageVisibility();
            }
        }
        catch (Exception ex)
        {
            ex.WriteLineIfDebuggerAttached();
        }
    }

    protected override void Dispose(bool disposing)
    {
        // Set before the base dispose, so a ValueChanged that arrives afterwards is ignored.
        _disposed = true;
        base.Dispose(disposing);
    }

    internal void Reload()
    {
        if (_IaAppPurchaseManager.ShouldRemoveAds)
        {
            Visibility = ViewStates.Gone;
        }
        else
        {
            // _adListener is null until ManageVisibility creates the AdView, so a call made
            // earlier loads nothing.
            if (_adListener is null)
            {
                return;
            }

            _adView!.Resume();
            // Cleared before the new request, so taps lead to the donation page until OnAdLoaded
            // sets it again.
            _adListener!.IsAdDisplayed = false;
            var request = CreateAdRequest();
            _adView?.LoadAd(request);
        }
    }

    private void ManageVisibility()
    {
        if (_IaAppPurchaseManager.ShouldRemoveAds)
        {
            Visibility = ViewStates.Gone;
            this.Click -= AdControl_Click;
            if (_adView is not null)
            {
                RemoveView(_adView);
                _adView.Dispose();
                _adView = null;
            }
        }
        else
        {
            if (_adView is null)
            {
                // The click handler is added only together with a new AdView, so it is not added
                // twice while _adView stays non-null.
                this.Clickable = true;
                this.Click += AdControl_Click;

                _adControlPlaceholder = FindViewById<TextView>(Resource.Id.ad_control)!;
                _adControlPlaceholder.Text = Translations.AdDisplayControl_Placeholder_Text;
                // The listener constructor shows the placeholder, but _adView is still null here,
                // so only the placeholder is affected.
                _adListener = new MiroviaAdListener(this);
                var adSize = this.getAdSize();
                // The same pixel height is applied to the placeholder, this control and the
                // AdView.
                int height = adSize.GetHeightInPixels(Context!)!;
                _adControlPlaceholder.LayoutParameters!.Height = height;
                _adView = new AdView(base.Context)
                {
                    AdUnitId = BannerIdToUse,
                    AdSize = adSize,
                    AdListener = _adListener,
                };
                SetMinimumHeight(height);
                SetMinimumWidth(320);
                _adView.SetMinimumWidth(320);
                _adView.SetMinimumHeight(height);
                LayoutParams layoutParams = new(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                // Inserted at child index 1, after the first child of the inflated layout, and
                // fills the control in both directions.
                AddView(_adView, 1, layoutParams);
                Invalidate();
                // The first ad request starts as soon as the AdView exists.
                Reload();
            }
            else
            {
                // Shows the control again after ads return or when ForceHide is cleared.
                Visibility = ForceHide ? ViewStates.Gone : ViewStates.Visible;
            }
        }
    }

    /// <summary>
    /// Skips the call when ads are removed or the AdView was never created. The using declaration
    /// disposes the PerfMonitor at the end of the method, so it spans the Pause call.
    /// </summary>
    internal void Pause()
    {
        if (_IaAppPurchaseManager.ShouldRemoveAds)
        {
            return;
        }

        if (this._adListener is null)
        {
            return;
        }

        using var measurer = new PerfMonitor("Ads Pause");
        _adView?.Pause();
    }

    internal static AdRequest CreateAdRequest()
    {
        return new AdRequest.Builder().Build()!;
    }
    /// <summary>
    /// Before any ad has loaded, or after a failed load, a tap opens the donation page; once an ad
    /// is displayed, the tap does nothing here.
    /// </summary>
    private void AdControl_Click(object? sender, EventArgs e)
    {
        if (!_adListener!.IsAdDisplayed)
        {
            ServiceLocatorMirovia.NavigationService.NavigateToDonationPage();
        }
    }

    /// <summary>
    /// Converts the system screen width from pixels to dp for the adaptive banner. For example,
    /// 1080 px at density 2.75 gives 392.7, which the int cast truncates to 392.
    /// </summary>
    private AdSize getAdSize()
    {
        var displayMetrics = Android.Content.Res.Resources.System!.DisplayMetrics!;
        float widthPixels = displayMetrics.WidthPixels;
        float density = displayMetrics.Density;
        var adWidth = (int)(widthPixels / density);

        return AdSize.GetCurrentOrientationAnchoredAdaptiveBannerAdSize(Context!, adWidth)!;
    }

    /// <summary>
    /// Keeps IsAdDisplayed for AdControl_Click and shows exactly one of the placeholder or the
    /// AdView after each load result.
    /// </summary>
    internal class MiroviaAdListener : AdListener
    {
        private readonly AdControl _adControl;

        internal bool IsAdDisplayed { get; set; }

        public MiroviaAdListener(AdControl adControl)
        {
            this._adControl = adControl;
            if (this._adControl._adControlPlaceholder is not null)
            {
                this._adControl._adControlPlaceholder.Visibility = ViewStates.Visible;
            }

            if (this._adControl._adView is not null)
            {
                this._adControl._adView.Visibility = ViewStates.Gone;
            }
        }

        public override void OnAdFailedToLoad(LoadAdError? p0)
        {
            base.OnAdFailedToLoad(p0);
            IsAdDisplayed = false;
            if (this._adControl._adControlPlaceholder is not null)
            {
                this._adControl._adControlPlaceholder.Visibility = ViewStates.Visible;
            }

            if (this._adControl._adView is not null)
            {
                this._adControl._adView.Visibility = ViewStates.Gone;
            }
        }

        public override void OnAdLoaded()
        {
            base.OnAdLoaded();
            IsAdDisplayed = true;
            if (this._adControl._adControlPlaceholder is not null)
            {
                this._adControl._adControlPlaceholder.Visibility = ViewStates.Gone;
            }

            if (this._adControl._adView is not null)
            {
                this._adControl._adView.Visibility = ViewStates.Visible;
            }
        }
    }
}
