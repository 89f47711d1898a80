/*
 * Activity that lists donation and in-app purchase options. Each option is a tappable row: its
 * background color shows whether it is bought, and its price text is the last-seen price kept in
 * local settings. OnCreate subscribes to the purchase manager's ValueChanged event and builds the
 * rows through InitButtons. The event calls InitButtons again to refresh the rows, and OnDestroy
 * unsubscribes. Buying calendar sync goes further: it asks whether to enable sync and may request
 * calendar permission, and the permission result then fills or disables the calendar.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Gms.Common.Apis;
using Android.Graphics;
using Android.Gms.Ads;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using com.lorvavex.mirovia.Helpers;
using com.lorvavex.mirovia.Services.Calendar;
using MIROVIA.Common;
using MIROVIA.Core.Common;
using MIROVIA.Droid.UI.Infra;
using MIROVIA.Droid.UI.Services;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;
using Color = Android.Graphics.Color;
using String = System.String;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;
using Exception = System.Exception;
using View = Android.Views.View;

namespace MIROVIA.Droid.UI.Views
{
    [Activity(Label = "MIROVIA",
        ScreenOrientation = ScreenOrientation.Behind)]
    public class DonationView : AppCompatActivity
    {
        protected override void AttachBaseContext(Context @base)
        {
            // Passes the incoming context through AndroidLanguageSetterService.WrapContext before
            // attaching it, so everything this activity reads from its base context goes through
            // the wrapped one.
            base.AttachBaseContext(AndroidLanguageSetterService.WrapContext(@base));
        }

        /// <summary>
        /// Each option pairs a LinearLayout row with a price TextView. All of them stay null until
        /// the first InitButtons call, which uses that null check to attach each click handler only
        /// once.
        /// </summary>
        private LinearLayout _thankYouB;
        private TextView _thankYouBPrice;
        /// <summary>
        /// Background for bought rows (colorPrimaryDark). Rows not yet bought use the selected
        /// theme color. Both are set in OnCreate before InitButtons reads them.
        /// </summary>
        private Color _buyedButtonBackgroundColor;
        private Color _notBuyedButtonBackgroundColor;
        private LinearLayout _comboB;
        private TextView _comboBPrice;
        private LinearLayout _removeAdsB;
        private TextView _removeAdBPrice;
        private LinearLayout _uiCustomizeB;
        private TextView _uiCustomizeBPrice;
        private LinearLayout _calendarSyncB;
        private TextView _calendarSyncBPrice;
        private LinearLayout _comboSubB;
        private TextView _comboSubBPrice;
        private TextView _subscriptionExplanation;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // MAUI's Platform.Init is given this activity and its saved state so MAUI Essentials
            // calls made elsewhere can reach the current activity.
            Microsoft.Maui.ApplicationModel.Platform.Init(this, savedInstanceState);

            // The theme is applied before base.OnCreate and SetContentView so the layout inflates
            // with it.
            SetTheme(ThemeHelper.SelectedTheme);

            if (!LocalSettingsService.Instance.Various_DisplayAppInFullscreen)
            {
                Window?.ClearFlags(WindowManagerFlags.Fullscreen);
            }
            else{
                Window?.AddFlags(WindowManagerFlags.Fullscreen);
            }
            
            // An analytics failure is only logged, so it cannot stop the page from opening.
            try
            {
	            ServiceLocatorMirovia.AnalyticsService.SendView("DonationView");
            }
            catch (Exception e)
            {
                e.WriteLineIfDebuggerAttached();
            }
            base.OnCreate(savedInstanceState);
            // Must come before SetContentView, because Android rejects window features requested
            // after content is added.
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.donation_layout);

            // The colors are resolved here because InitButtons, called a few lines below, needs
            // them for the first coloring.
            _notBuyedButtonBackgroundColor = new Color(ContextCompat.GetColor(this, ThemeHelper.SelectedColor));
            _buyedButtonBackgroundColor = new Color(ContextCompat.GetColor(this, Resource.Color.colorPrimaryDark));

            _subscriptionExplanation = FindViewById<TextView>(Resource.Id.DonationView_SubscrptionExplanation);
            
            
            Toolbar toolbar = FindViewById<Toolbar>(Resource.Id.DonationView_Toolbar);
            var iiaManager = ServiceLocatorMirovia.InAppPurchaseManager;
            // Removing the handler before adding it leaves at most one subscription of this
            // handler, even if this code runs twice on the same instance.
            iiaManager.ValueChanged -= IiaManager_ValueChanged;
            iiaManager.ValueChanged += IiaManager_ValueChanged;
            
            InitButtons(iiaManager);
            // NewLine is the format argument, so the translated PayPal label breaks its line where
            // its placeholder sits.
            FindViewById<TextView>(Resource.Id.DonationView_PaypalButtonTextView).Text = string.Format(Translations.Donation_Paypal, System.Environment.NewLine);
            FindViewById<View>(Resource.Id.DonationView_PaypalButtonCard).Click +=
                (_, __) => ServiceLocatorMirovia.MessageService.OpenPaypalDonationPage();
            FindViewById<TextView>(Resource.Id.DonationView_OneTimeExplanation).Text = Translations.Donation_OneTime_Header;
            FindViewById<TextView>(Resource.Id.DonationView_SubscriptionExplanation).Text = Translations.Donation_SubscriptionEvery3Month_Header;
            FindViewById<TextView>(Resource.Id.DonationView_ButtonUICustomizeTextView).Text = Translations.Donation_Button_UICustomize_Text;
            FindViewById<TextView>(Resource.Id.DonationView_ButtonSayThankYouTextView).Text = Translations.Donation_Button_SayThankYou_Text;
            FindViewById<TextView>(Resource.Id.DonationView_ButtonRemoveAdTextView).Text = Translations.Donation_Button_RemoveAds_Text;
            FindViewById<TextView>(Resource.Id.DonationView_ExplanationTextView).Text = Translations.Donation_ExplanationTextPart_Text;
            InitToolBar(toolbar);
        }
        protected override void OnResume()
        {
	        RotationHelper.SetRotationPreferences(this);
            base.OnResume();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Without this the manager would keep a reference to the destroyed activity and would
            // keep calling InitButtons on its views.
            ServiceLocatorMirovia.InAppPurchaseManager.ValueChanged -= IiaManager_ValueChanged; }

        private void IiaManager_ValueChanged(object sender, EventArgs e)
        {
            // Refreshes colors and prices on each purchase change. Click handlers are not added
            // again, because the fields are already set.
            InitButtons(sender as IInAppPurchaseManager);
        }

        private void InitButtons(IInAppPurchaseManager iiaManager)
        {
            // First call only: find the row, make it clickable, attach the purchase call and find
            // its price text. The handler captures the manager passed on this first call, and
            // later calls do not rewire it.
            if (_removeAdsB == null)
            {
                _removeAdsB = FindViewById<LinearLayout>(Resource.Id.DonationView_RemoveAds);
                _removeAdsB.Clickable = true;
                _removeAdsB.Click += (_, __) => iiaManager.BuyRemoveAds();
                _removeAdBPrice = FindViewById<TextView>(Resource.Id.DonationView_RemoveAdsPriceTextView);
            }
            // Recolored on every call: dark primary if bought, theme color if not. The price is
            // the stored last-seen value and is not fetched here.
            _removeAdsB.SetBackgroundColor(iiaManager.IsRemoveAdsBuyed ? _buyedButtonBackgroundColor : _notBuyedButtonBackgroundColor);
            _removeAdBPrice.Text = LocalSettingsService.Instance.IAP_LastSeenRemoveAdsPrice;


            if (_comboB == null)
            {
                _comboB = FindViewById<LinearLayout>(Resource.Id.DonationView_Combo);
                _comboB.Clickable = true;
                _comboB.Click += (_, __) => iiaManager.BuyComboAsync();
                _comboBPrice = FindViewById<TextView>(Resource.Id.DonationView_ComboPriceTextView);
                
                FindViewById<TextView>(Resource.Id.DonationView_ButtonComboOneTimeTextView).Text = Translations.Donation_Button_Combo_Text; 

            }
            _comboB.SetBackgroundColor(iiaManager.IsComboBuyed ? _buyedButtonBackgroundColor : _notBuyedButtonBackgroundColor);
            _comboBPrice.Text = LocalSettingsService.Instance.IAP_LastSeenComboPrice;

            
            if (_comboSubB == null)
            {
                _comboSubB = FindViewById<LinearLayout>(Resource.Id.DonationView_ComboSub);
                _comboSubB.Clickable = true;
                _comboSubB.Click += (_, __) => iiaManager.BuyComboSubscriptionAsync();
                _comboSubBPrice = FindViewById<TextView>(Resource.Id.DonationView_ComboSubPriceTextView);
                
                FindViewById<TextView>(Resource.Id.DonationView_ButtonComboSubscriptionTextView).Text = Translations.Donation_Button_Combo_Text; 

            }
            _comboSubB.SetBackgroundColor(iiaManager.IsComboSubscriptionBuyed ? _buyedButtonBackgroundColor : _notBuyedButtonBackgroundColor);
            // The subscription price is formatted once and reused inside the explanation text, so
            // the button and the explanation show the same string.
            var comboPriceText = string.Format(Translations.Donation_SubscriptionEvery3Month_PriceAddition, LocalSettingsService.Instance.IAP_LastSeenComboSubscriptionPrice);
            _comboSubBPrice.Text = comboPriceText;
            _subscriptionExplanation.Text = string.Format(Translations.Donation_SubscriptionExplanation, comboPriceText);

            if (_thankYouB == null)
            {
                _thankYouB = FindViewById<LinearLayout>(Resource.Id.DonationView_ThankYou);
                _thankYouB.Clickable = true;
                _thankYouB.Click += (_, __) => iiaManager.BuyThankYouAsync();
                _thankYouBPrice = FindViewById<TextView>(Resource.Id.DonationView_ThankYouPriceTextView);
            }
            // No bought flag is checked for this row, so it always gets the not-bought color.
            _thankYouB.SetBackgroundColor(_notBuyedButtonBackgroundColor);
            _thankYouBPrice.Text = LocalSettingsService.Instance.IAP_LastSeenThankYouPrice;

            if (_calendarSyncB == null)
            {
                _calendarSyncB = FindViewById<LinearLayout>(Resource.Id.DonationView_CalendarSync);
                _calendarSyncB.Clickable = true;
                // Goes through this activity's BuyCalendarSyncAsync instead of straight to the
                // manager, because a purchase here is followed by the sync question and the
                // permission request. The lambda discards the returned task.
                _calendarSyncB.Click += (_, __) => BuyCalendarSyncAsync();
                _calendarSyncBPrice = FindViewById<TextView>(Resource.Id.DonationView_CalendarSyncPriceTextView);
                
                FindViewById<TextView>(Resource.Id.DonationView_ButtonCalendarSyncTextView).Text = Translations.Donation_Button_Calendar_Text;
            }
            _calendarSyncB.SetBackgroundColor(iiaManager.IsCalendarSyncBuyed ? _buyedButtonBackgroundColor : _notBuyedButtonBackgroundColor);
            _calendarSyncBPrice.Text = LocalSettingsService.Instance.IAP_LastSeenCalendarSyncPrice;

            if (_uiCustomizeB == null)
            {
                _uiCustomizeB = FindViewById<LinearLayout>(Resource.Id.DonationView_UICustomization);
                _uiCustomizeB.Clickable = true;
                _uiCustomizeB.Click += (_, __) => iiaManager.BuyUiCustomizeAsync();
                _uiCustomizeBPrice = FindViewById<TextView>(Resource.Id.DonationView_UICustomizationPriceTextView);
            }
            _uiCustomizeB.SetBackgroundColor(iiaManager.IsUICustomizeBuyed ? _buyedButtonBackgroundColor : _notBuyedButtonBackgroundColor);
            _uiCustomizeBPrice.Text = LocalSettingsService.Instance.IAP_LastSeenUICustomizePrice;
        }

		/// <summary>
		/// Handles only the calendar request. It does nothing unless every permission asked came
		/// back granted and the permission check confirms it.
		/// </summary>
		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum]Permission[] grantResults)
        {
            // Only the calendar request code is handled here; any other code is passed to the base
            // class.
            if(requestCode == DroidCalendarService.REQUEST_CALENDAR)
            {
                // An empty result, as Android gives when the request is interrupted, counts as a
                // refusal, and so does any single denied permission.
                if (grantResults.Length == 0 || Array.Exists(grantResults, r => r != Permission.Granted))
                {
                    return;
                }
                if(!DroidCalendarService.HaveCalendarPermissions(this))
                {
                    return;
                }
        
                // Once permission is granted, the saved Calendar_SyncEnabled setting decides
                // between filling the calendar and disabling sync. Neither call is awaited.
                if(LocalSettingsService.Instance.Calendar_SyncEnabled)
                {
                    ServiceLocatorMirovia.CalendarService.FillAsync();
                }
                else
                {
                    ServiceLocatorMirovia.CalendarService.DisableAsync();
                }
            }   
            else{
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }
        }

        /// <summary>
        /// Buys the calendar sync, then stops unless the manager reports ShouldLetYouSyncCalendar
        /// or if the user declines the question. It then saves sync as enabled and either fills the
        /// calendar now or asks for permission and leaves the rest to OnRequestPermissionsResult.
        /// Any exception is recorded for analytics instead of propagating out of the click handler.
        /// </summary>
        private async Task BuyCalendarSyncAsync()
        {
	        try{
		        IInAppPurchaseManager iiaManager = ServiceLocatorMirovia.InAppPurchaseManager;
		        await iiaManager.BuyCalendarSyncAsync();
		        if ( !iiaManager.ShouldLetYouSyncCalendar )
		        {
			        return;
		        }

		        if ( !await ServiceLocatorMirovia.MessageService.AskQuestionAsync(Translations.Donation_Button_Calendar_Text,
			            Translations.CalendarSyncEnabledQuestion) )
		        {
			        return;
		        }
		        // Saved before the permission request, because OnRequestPermissionsResult reads
		        // this flag to choose between filling and disabling.
		        LocalSettingsService.Instance.Calendar_SyncEnabled = true;
		        if ( DroidCalendarService.HaveCalendarPermissions(this) )
		        {
			        ServiceLocatorMirovia.CalendarService.FillAsync();
			        return;
		        }
		        // Permission is missing here, so the fill happens later in
		        // OnRequestPermissionsResult if the user grants it.
		        DroidCalendarService.AskPemissionIfNeeded(this);
	        }
	        catch(Exception exc){
		        ErrorManagementService.RecordExceptionForAnalytic(exc, "DonationView","BuyCalendarSyncAsync");   
	        }
        }

        private void InitToolBar(Toolbar toolbar)
        {
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            var displayDensity = Resources.System.DisplayMetrics.Density;
            // Top padding scales with screen density relative to 3.5. For example, density 3.5
            // gives -14 px and density 1.75 gives -7 px; the int cast truncates fractions toward
            // zero.
            var topPaddind = (int)(-14 * (displayDensity/3.5f));
            for (int i = 0; i < toolbar.ChildCount; i++)
            {
                // Only TextView children of the toolbar are restyled: bold typeface, text size
                // multiplied by FontSizeFactor, and a negative top padding that pulls the text
                // upward.
                if (toolbar.GetChildAt(i) is Android.Widget.TextView tv){
	                tv.Typeface = BoldTypeFacedTextView.BoldTypeface.Value;
	                tv.SetTextSize(ComplexUnitType.Px, tv.TextSize * BoldTypeFacedTextView.FontSizeFactor);
	                tv.SetPadding(0, topPaddind, 0, 0);
                }
            }
            SupportActionBar.Title = Translations.Donation_PageTitle_Text;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Every options item, including the Up arrow enabled in InitToolBar, closes this
            // activity.
            this.Finish();
            return base.OnOptionsItemSelected(item);
        }
    }
}
