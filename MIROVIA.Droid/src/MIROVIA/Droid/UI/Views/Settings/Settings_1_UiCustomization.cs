/*
 * Builds the settings page for appearance choices (theme, accent colour, font, font size and
 * widget transparency) inside a fragment hosted by SettingsView, whose view model it shares.
 * OnCreateView wires each control in turn; every spinner is preselected from the current setting
 * and applies a new choice only when purchases allow UI customization, otherwise it snaps back and
 * shows a message. Theme, colour, font and font-size changes are written to the view model or
 * local settings and then SettingsView is finished and started again with an extra, so the page is
 * rebuilt with the new look. Transparency changes instead refresh the home-screen widgets in
 * place. The colour grid is rebuilt whenever the view model announces a new AvailableColors list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Com.Google.Android.Flexbox;
using Plugin.CurrentActivity;
using MIROVIA.Core.Common;
using MIROVIA.Core.ViewModels.Settings;
using MIROVIA.Droid.UI.Infra;
using MIROVIA.Droid.UI.Views.Home;
using MIROVIA.Helpers;
using MIROVIA.Helpers.IOC;
using MIROVIA.Helpers.WeakSubscription;
using MIROVIA.i18n;
using Object = Java.Lang.Object;
using Resources = Android.Content.Res.Resources;

namespace MIROVIA.Droid.UI.Views.Settings;

/// <summary>
/// Long-click listener that reports every long click as handled, so the view it is attached to gets
/// no default long-press behaviour.
/// </summary>
public class DisableLongTouchListener : Object, View.IOnLongClickListener
{
    public bool OnLongClick(View v)
    {
        // Returning true consumes the event; returning false would let the default long-press
        // handling run.
        return true;
    }
}


/// <summary>
/// Fragment for the appearance part of the settings screen; it reads and writes the
/// SettingsViewModel owned by its SettingsView host.
/// </summary>
public class Settings_1_UiCustomization : Fragment
{

    private SettingsViewModel _viewModel;


    /// <summary>
    /// Fixed list of selectable fonts, filled in InitFontChoice; spinner positions index into it.
    /// </summary>
    private List<AvailableFont> _availableFonts;

    /// <summary>
    /// Font entry matching the stored font path, or null when no entry matches; used to ignore
    /// spinner events that do not change the font.
    /// </summary>
    private AvailableFont _selectedFont;

    /// <summary>
    /// Flexbox container that holds the colour squares; FillAvailableColors clears and refills it.
    /// </summary>
    private FlexboxLayout _colorsContainer;

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        base.OnCreateView(inflater, container, savedInstanceState);
        var toReturn = inflater.Inflate(Resource.Layout.View_Setting_1_UiCustomization, null);
        // The cast requires the fragment to be hosted by SettingsView; any other host throws
        // InvalidCastException.
        _viewModel = ((SettingsView)Activity).ViewModel;

        // Removing before adding keeps a single subscription when the view is created more than
        // once for the same view model.
        _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
        _viewModel.PropertyChanged += OnViewModelPropertyChanged;

        // InitThemeChoice runs before InitColorChoices because FillAvailableColors reads
        // _viewModel, and the theme header label is set later by InitFontChoice.
        InitThemeChoice(toReturn);
        InitColorChoices(toReturn);
        InitFontChoice(toReturn);

        InitFontSizeChoice(toReturn);

        InitWidgetTransparencyChoice(toReturn);


        return toReturn;
    }

    /// <summary>
    /// Binds the font-size spinner to the view model's AvailableFontSizes, showing each entry's
    /// Label.
    /// </summary>
    private void InitFontSizeChoice(View toReturn)
    {
        AppCompatSpinner fontSizeSpinner = toReturn.FindViewById<AppCompatSpinner>(Resource.Id.SettingfontSizeSpinner);
        SettingsSpinnerArrayAdapter<AvailableFontSize> adapter = new SettingsSpinnerArrayAdapter<AvailableFontSize>(this.Context, _viewModel.AvailableFontSizes, _ => _.Label,
            fontSizeSpinner);
        adapter.SetDropDownViewResource(Resource.Layout.View_Setting_Font_Item_Selected);
        fontSizeSpinner.Adapter = adapter;
        // Preselects by reference equality with SelectedFontSize, so the selected value must be
        // one of the list's own instances.
        var posToSelect = _viewModel.AvailableFontSizes.FindIndex(a => a == _viewModel.SelectedFontSize);
        fontSizeSpinner.SetSelection(posToSelect);

        // Spinners raise ItemSelected for programmatic selections too; the comparison with
        // SelectedFontSize makes the initial selection and the snap-back below no-ops.
        fontSizeSpinner.ItemSelected += (_, sel) =>
        {
            AvailableFontSize font = _viewModel.AvailableFontSizes.ElementAtOrDefault(sel.Position);
            if (font != null && _viewModel.SelectedFontSize != font)
            {
                // Without the customization purchase, the spinner is moved back to the current
                // size and the purchase prompt is shown, leaving the setting unchanged.
                if (!ServiceLocatorMirovia.InAppPurchaseManager.ShouldLetYouCustomizeUI)
                {
                    var posToSelect = _viewModel.AvailableFontSizes.FindIndex(e => e == _viewModel.SelectedFontSize);
                    fontSizeSpinner.SetSelection(posToSelect);
                    ServiceLocatorMirovia.MessageService.DisplayUICustomizeNeededAsync();
                    return;
                }
                _viewModel.SelectedFontSize = font;
                // The activity is captured before Finish so StartActivity is called on it;
                // finishing and restarting SettingsView rebuilds all views with the new font size.
                Activity activity = CrossCurrentActivity.Current.Activity;
                CrossCurrentActivity.Current.Activity.Finish();
                Intent intent = new Intent(CrossCurrentActivity.Current.Activity, typeof(SettingsView));
                intent.PutExtra("ExtraKey", "goToCusto=true");
                activity.StartActivity(intent);

            }

        };
    }

    /// <summary>
    /// Sets the transparency header and binds a spinner of eleven choices from 0 to 100 in steps of
    /// 10, each labelled with its percentage.
    /// </summary>
    private void InitWidgetTransparencyChoice(View toReturn)
    {
        toReturn.FindViewById<TextView>(Resource.Id.settingTranparencyTxt).Text =
            Translations.Settings_WidgetTransparency_Header
                ?.ToUpperInvariant();
        AppCompatSpinner transparencySpinner = toReturn.FindViewById<AppCompatSpinner>(Resource.Id.Settingwidgettransparencyspinner);

        List<AvailableTransparency> availables = new List<AvailableTransparency>() {
            new AvailableTransparency(0, "0 %"),new AvailableTransparency(10, "10 %"),new AvailableTransparency(20, "20 %"),new AvailableTransparency(30, "30 %"),
            new AvailableTransparency(40, "40 %"),new AvailableTransparency(50, "50 %"),new AvailableTransparency(60, "60 %"),new AvailableTransparency(70, "70 %"),
            new AvailableTransparency(80, "80 %"),new AvailableTransparency(90, "90 %"),new AvailableTransparency(100, "100 %"),};

        SettingsSpinnerArrayAdapter<AvailableTransparency> adapter = new SettingsSpinnerArrayAdapter<AvailableTransparency>(this.Context, availables, _ => _.Label,
            transparencySpinner);
        adapter.SetDropDownViewResource(Resource.Layout.View_Setting_Font_Item_Selected);
        transparencySpinner.Adapter = adapter;

        // Stored opacity is a number matched within 0.1 rather than exactly; e.g. a stored 30
        // selects the "30 %" entry at index 3.
        var posToSelect = availables.FindIndex(a => Math.Abs(a.Value - LocalSettingsService.Instance.SelectedWidgetOpacity) < 0.1);
        transparencySpinner.SetSelection(posToSelect);

        // The 0.1 tolerance check treats a selection equal to the stored opacity as no change, so
        // preselection and snap-back do nothing.
        transparencySpinner.ItemSelected += (_, sel) =>
        {
            AvailableTransparency choice = availables.ElementAtOrDefault(sel.Position);
            if (choice != null &&
                Math.Abs(LocalSettingsService.Instance.SelectedWidgetOpacity - choice.Value) > 0.1)
            {
                if (!ServiceLocatorMirovia.InAppPurchaseManager.ShouldLetYouCustomizeUI)
                {
                    var posToSelect = availables.FindIndex(e => Math.Abs(e.Value - LocalSettingsService.Instance.SelectedWidgetOpacity) < 0.1);
                    transparencySpinner.SetSelection(posToSelect);
                    ServiceLocatorMirovia.MessageService.DisplayUICustomizeNeededAsync();
                    return;
                }
                // Unlike the other choices, no activity restart follows: the value is stored and
                // the widgets are redrawn using the application context.
                LocalSettingsService.Instance.SelectedWidgetOpacity = choice.Value;
                WidgetManager.UpdateWidgets(Android.App.Application.Context, false);

            }

        };
    }


    /// <summary>
    /// Sets three section headers, including the theme header, then binds the font spinner to a
    /// fixed list of bundled font files plus two entries with no asset path.
    /// </summary>
    private void InitFontChoice(View toReturn)
    {
        toReturn.FindViewById<TextView>(Resource.Id.SettingfontHeader).Text =
            Translations.Settings_UICustom_Code_MiroviaFontSize_Header.ToUpperInvariant();
        toReturn.FindViewById<TextView>(Resource.Id.SettingfontSubContainerHeaderLabel).Text =
            Translations.Settings_Display_FontHeader_Text.ToUpperInvariant();
        toReturn.FindViewById<TextView>(Resource.Id.SettingthemeContainerHeader).Text =
            Translations.Settings_Display_UIThemeHeader_Text.ToUpperInvariant();

        AppCompatSpinner fontSpinner = toReturn.FindViewById<AppCompatSpinner>(Resource.Id.SettingfontSpinner);

        // FontPath is what gets stored in local settings and compared on load; an empty path and
        // the "OSFONT" marker keep the default typeface instead of loading an asset.
        _availableFonts = new List<AvailableFont>()
        {
            new AvailableFont()
            {
                Name = "DOSIS",
                FontPath = "fonts/Dosis-Light.ttf",
            },
            new AvailableFont()
            {
                Name = "Kalam",
                FontPath = "fonts/Kalam-Light.ttf",
            },
            new AvailableFont()
            {
                Name = "TITILLIUM",
                FontPath = "fonts/TitilliumWeb-Light.ttf",
            },
            new AvailableFont()
            {
                Name = "OSWALD",
                FontPath = "fonts/Oswald-Light.ttf",
            },
            new AvailableFont()
            {
                Name = "YANONEKAFFEESATZ",
                FontPath = "fonts/YanoneKaffeesatz-Light.ttf",
            },
            new AvailableFont()
            {
                Name = "OPEN SANS",
                FontPath = "fonts/OpenSans-Light.ttf",
            },
            new AvailableFont()
            {
                Name = "SOURCE CODE PRO",
                FontPath = "fonts/SourceCodePro-Light.ttf",
            },
            new AvailableFont()
            {
                Name = "Ubuntu",
                FontPath = "fonts/Ubuntu-Light.ttf",
            },
            new AvailableFont()
            {
                Name = "Montserrat",
                FontPath = "fonts/Montserrat-Light.ttf",
            },
            new AvailableFont()
            {
                Name = "Muli",
                FontPath = "fonts/Muli-Light.ttf",
            },
            new AvailableFont()
            {
                Name = "Quicksand",
                FontPath = "fonts/Quicksand-Light.ttf",
            },
            new AvailableFont()
            {
                Name = "RobotoSlab",
                FontPath = "fonts/RobotoSlab-Light.ttf",
            },
            new AvailableFont()
            {
                Name = "ANDROID",
                FontPath = string.Empty,
            },
            new AvailableFont()
            {
                Name = "OS FONT",
                FontPath = "OSFONT",
            }
        };

        _selectedFont = _availableFonts.FirstOrDefault(a => a.FontPath == LocalSettingsService.Instance.UI_SelectedFontPath);

        // Each entry shows its name followed by a sample alphabet; the callback renders that text
        // in the font itself so the list previews each typeface.
        SettingsSpinnerArrayAdapter<AvailableFont> adapter = new SettingsSpinnerArrayAdapter<AvailableFont>(this.Context, _availableFonts, _ => _.Name + " - abcdefghtijklmnopqrstuvwxyzABCDEFGHIJK...",
            fontSpinner,
            (t, i) =>
            {
                // Only real asset paths are loaded; CreateFromAsset would fail for the empty path
                // or the "OSFONT" marker.
                if (!string.IsNullOrEmpty(i.FontPath) && "OSFONT" != i.FontPath)
                {
                    t.Typeface = Typeface.CreateFromAsset(Android.App.Application.Context.Assets, i.FontPath);
                }
            });
        adapter.SetDropDownViewResource(Resource.Layout.View_Setting_Font_Item_Selected);
        fontSpinner.Adapter = adapter;
        // Preselects by comparing the stored path, so a stored path not in the list leaves no
        // matching entry.
        var posToSelect = _availableFonts.FindIndex(a => a.FontPath == LocalSettingsService.Instance.UI_SelectedFontPath);
        fontSpinner.SetSelection(posToSelect);

        fontSpinner.ItemSelected += (_, sel) =>
        {
            AvailableFont font = _availableFonts.ElementAtOrDefault(sel.Position);
            // Compares by reference with _selectedFont so that selecting the current font,
            // including the spinner's own initial event, does nothing.
            if (font != null && _selectedFont != font)
            {
                if (!ServiceLocatorMirovia.InAppPurchaseManager.ShouldLetYouCustomizeUI)
                {
                    // Reverts to the position of the current font and shows the purchase prompt
                    // when customization is not allowed.
                    var posToSelect = _availableFonts.FindIndex(e => e == _selectedFont);
                    fontSpinner.SetSelection(posToSelect);
                    ServiceLocatorMirovia.MessageService.DisplayUICustomizeNeededAsync();
                    return;
                }
                // The field is updated before storing the path so later events compare against the
                // new choice.
                _selectedFont = font;




                LocalSettingsService.Instance.UI_SelectedFontPath = font.FontPath;

                // Each of the three typeface text view types is asked to recreate its typeface
                // after the new path is stored, before the activity restart rebuilds the views.
                LightTypeFacedTextView.RecreateTypeFace();
                BoldTypeFacedTextView.RecreateTypeFace();
                RegularTypeFacedTextView.RecreateTypeFace();

                Activity activity = CrossCurrentActivity.Current.Activity;
                CrossCurrentActivity.Current.Activity.Finish();
                Intent intent = new Intent(CrossCurrentActivity.Current.Activity, typeof(SettingsView));
                intent.PutExtra("ExtraKey", "goToCusto=true");
                activity.StartActivity(intent);

            }

        };
    }

    /// <summary>
    /// RecyclerView adapter over a list of AvailableColor that creates one colour-page item per
    /// colour and lets its holders apply a selection.
    /// </summary>
    internal class AvailableColorRecyclerAdapter : RecyclerView.Adapter
    {
        private readonly List<AvailableColor> _availableColors;

        private readonly SettingsViewModel _viewModel;

        public AvailableColorRecyclerAdapter(List<AvailableColor> availableColors, SettingsViewModel viewModel)
        {
            _viewModel = viewModel;
            this._availableColors = availableColors;
        }

        /// <summary>
        /// The holder is cast to AvailableColorViewHolder, which OnCreateViewHolder always returns
        /// for this adapter.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            AvailableColorViewHolder viewholder = (AvailableColorViewHolder)holder;
            AvailableColor item = _availableColors[position];
            viewholder.Fill(item);
        }

        /// <summary>
        /// Inflated with attachToRoot false so the RecyclerView attaches the item itself while the
        /// parent still supplies layout params.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemView = LayoutInflater.From(parent.Context)
                         .Inflate(Resource.Layout.View_Setting_Color_Page_Item, parent, false);

            return new AvailableColorViewHolder(itemView, _viewModel);

        }

        public override int ItemCount => _availableColors.Count;

        /// <summary>
        /// Holder for one colour square; it keeps its check mark in sync with the bound item's
        /// IsSelected through a property-changed subscription.
        /// </summary>
        public class AvailableColorViewHolder : RecyclerView.ViewHolder
        {
            private AvailableColor _item;

            public View WholeView { get; }

            public View SelectedItemCheck { get; }

            /// <summary>
            /// Setting the item drops the subscription to the previous item first, so a recycled
            /// holder stops reacting to colours it no longer shows.
            /// </summary>
            public AvailableColor Item
            {
                get { return _item; }
                set
                {
                    _inpcSubscription?.Dispose();
                    _inpcSubscription = null;
                    _item = value;
                    if (value != null)
                    {
                        _inpcSubscription?.Dispose();
                        _inpcSubscription = value.WeakSubscribe(WeakSubscribePropertyChanged);
                    }
                }
            }


            private NotifyPropertyChangedEventSubscription _inpcSubscription;
            private readonly SettingsViewModel _viewModel;
            private bool _disposed;


            /// <summary>
            /// On any property change of the bound item, the check mark is shown or hidden from
            /// IsSelected; it does nothing after disposal or with no item.
            /// </summary>
            private void WeakSubscribePropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                var item = Item;
                if (item == null || _disposed)
                    return;

                SelectedItemCheck.Visibility = item.IsSelected ? ViewStates.Visible : ViewStates.Gone;
            }
            /// <summary>
            /// The flag lets late property-changed callbacks skip touching views of a disposed
            /// holder.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                base.Dispose(disposing);
                _disposed = true;
            }

            public AvailableColorViewHolder(View itemView, SettingsViewModel viewModel) : base(itemView)
            {
                _viewModel = viewModel;
                SelectedItemCheck = itemView.FindViewById(Resource.Id.checkIcon);
                WholeView = itemView;
                WholeView.Clickable = true;
                // The whole square is the tap target; the handler reads Item at click time, so it
                // follows whatever item is bound then.
                WholeView.Click += (_, __) => ItemClicked();
            }

            /// <summary>
            /// Binding sets the subscription, the check mark and the background; ParseColor throws
            /// when ColorHexa is not a colour string Android can parse.
            /// </summary>
            internal void Fill(AvailableColor item)
            {
                Item = item;
                SelectedItemCheck.Visibility = item.IsSelected ? ViewStates.Visible : ViewStates.Gone;
                WholeView.SetBackgroundColor(Color.ParseColor(item.ColorHexa));
            }

            public void ItemClicked()
            {

                if (Item == null)
                    return;

                // Without the customization purchase only the prompt is shown; nothing visual
                // changed, so nothing needs reverting.
                if (!ServiceLocatorMirovia.InAppPurchaseManager.ShouldLetYouCustomizeUI)
                {
                    ServiceLocatorMirovia.MessageService.DisplayUICustomizeNeededAsync();
                    return;
                }




                // Stores the colour in the view model, then finishes and restarts SettingsView so
                // the page is rebuilt with the new colour.
                _viewModel.SelectedColor = Item;
                Activity activity = CrossCurrentActivity.Current.Activity;
                CrossCurrentActivity.Current.Activity.Finish();
                Intent intent = new Intent(CrossCurrentActivity.Current.Activity, typeof(SettingsView));
                intent.PutExtra("ExtraKey", "goToCusto=true");
                activity.StartActivity(intent);
            }

        }

    }

    /// <summary>
    /// Binds the theme spinner to AvailableThemes by Name and preselects the entry flagged
    /// IsSelected.
    /// </summary>
    private void InitThemeChoice(View toReturn)
    {
        AppCompatSpinner themeSpinner = toReturn.FindViewById<AppCompatSpinner>(Resource.Id.SettingthemeSpinner);

        SettingsSpinnerArrayAdapter<AvailableTheme> adapter = new SettingsSpinnerArrayAdapter<AvailableTheme>(Context, _viewModel.AvailableThemes, _ => _.Name,
            themeSpinner);
        adapter.SetDropDownViewResource(Resource.Layout.View_Setting_Font_Item_Selected);
        themeSpinner.Adapter = adapter;
        var posToSelect = _viewModel.AvailableThemes.FindIndex(a => a.IsSelected);
        themeSpinner.SetSelection(posToSelect);

        themeSpinner.ItemSelected += (_, sel) =>
        {
            AvailableTheme theme = _viewModel.AvailableThemes.ElementAtOrDefault(sel.Position);
            // Comparing with SelectedTheme makes selections of the current theme, such as the
            // initial event and snap-back, do nothing.
            if (theme != null && _viewModel.SelectedTheme != theme)
            {
                if (!ServiceLocatorMirovia.InAppPurchaseManager.ShouldLetYouCustomizeUI)
                {
                    // The revert position comes from the IsSelected flag, the same rule used for
                    // the initial selection.
                    var posToSelect = _viewModel.AvailableThemes.FindIndex(e => e.IsSelected);
                    themeSpinner.SetSelection(posToSelect);
                    ServiceLocatorMirovia.MessageService.DisplayUICustomizeNeededAsync();
                    return;
                }
                // Stores the theme, then restarts SettingsView so every view is recreated under
                // the new theme.
                _viewModel.SelectedTheme = theme;

                Activity activity = CrossCurrentActivity.Current.Activity;
                CrossCurrentActivity.Current.Activity.Finish();
                Intent intent = new Intent(CrossCurrentActivity.Current.Activity, typeof(SettingsView));
                intent.PutExtra("ExtraKey", "goToCusto=true");
                activity.StartActivity(intent);

            }

        };
    }

    /// <summary>
    /// Sets the colour section header, keeps the flexbox container for later rebuilds and fills it
    /// once.
    /// </summary>
    private void InitColorChoices(View toReturn)
    {
        toReturn.FindViewById<TextView>(Resource.Id.SettingColorContainerHeader).Text =
            Translations.Settings_Display_ColorHeader_Text.ToUpperInvariant();

        _colorsContainer = toReturn.FindViewById<FlexboxLayout>(Resource.Id.SettingcolorsContainer);

        FillAvailableColors();
    }

    /// <summary>
    /// Only a change of AvailableColors rebuilds the colour grid; other view model properties are
    /// ignored here.
    /// </summary>
    private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(SettingsViewModel.AvailableColors))
        {
            FillAvailableColors();
        }
    }

    /// <summary>
    /// Width in pixels of one grid cell: the screen width divided by how many 64 dp cells fit. E.g.
    /// density 3 and 1080 px width give 192 px per cell, 5 columns and a result of 216 px, so the
    /// cells fill the width exactly.
    /// </summary>
    internal static float HowMuchColumn
    {
        get
        {
            float density = Resources.System.DisplayMetrics.Density;
            float itemWidth = density * 64;

            float dpWidth = Resources.System.DisplayMetrics.WidthPixels;

            // Truncation keeps only whole columns; the remaining space is spread over them by the
            // division below.
            int columns = (int)(dpWidth / itemWidth);
            return dpWidth / columns;
        }
    }

    /// <summary>
    /// Clears the container and adds one square per colour in the view model, sized from
    /// HowMuchColumn.
    /// </summary>
    private void FillAvailableColors()
    {
        _colorsContainer.RemoveAllViews();

        int itemWidth = (int)HowMuchColumn;

        foreach (var item in _viewModel.AvailableColors)
        {
            // Inflating against the container with attachToRoot false gives the item FlexboxLayout
            // layout params, which the cast below relies on; views that are not FrameLayout are
            // skipped.
            if (Activity.LayoutInflater.Inflate(Resource.Layout.View_Setting_Color_Page_Item, _colorsContainer, false) is FrameLayout toAdd)
            {
                FlexboxLayout.LayoutParams lp = (FlexboxLayout.LayoutParams)toAdd.LayoutParameters;
                // Margins are subtracted from both sides so a square plus its margins fits one
                // cell; e.g. a 216 px cell with 4 px margins each side gives a 208 px square.
                int margin = lp.MarginLeft + lp.MarginRight;
                lp.Width = itemWidth - margin;
                lp.Height = itemWidth - margin;
                toAdd.SetBackgroundColor(Color.ParseColor(item.ColorHexa));
                toAdd.FindViewById(Resource.Id.checkIcon).Visibility =
               item.IsSelected ? ViewStates.Visible : ViewStates.Gone;

                toAdd.Clickable = true;
                // The closure captures this iteration's item, so each square applies its own
                // colour.
                toAdd.Click += (_, __) => { ItemClicked(item); };

                _colorsContainer.AddView(toAdd);
            }
        }
    }

    /// <summary>
    /// Applies a tapped colour from the grid: shows the purchase prompt when customization is not
    /// allowed, otherwise stores the colour and restarts SettingsView.
    /// </summary>
    private void ItemClicked(AvailableColor item)
    {
        if (!ServiceLocatorMirovia.InAppPurchaseManager.ShouldLetYouCustomizeUI)
        {
            ServiceLocatorMirovia.MessageService.DisplayUICustomizeNeededAsync();
            return;
        }
        _viewModel.SelectedColor = item;

        Activity activity = CrossCurrentActivity.Current.Activity;
        CrossCurrentActivity.Current.Activity.Finish();
        Intent intent = new Intent(CrossCurrentActivity.Current.Activity, typeof(SettingsView));
        intent.PutExtra("ExtraKey", "goToCusto=true");
        activity.StartActivity(intent);
    }

    /// <summary>
    /// Unsubscribes from the view model, which belongs to the activity, so it stops calling into
    /// this fragment after destruction.
    /// </summary>
    public override void OnDestroy()
    {
        if (_viewModel != null)
        {
            _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
        }
        base.OnDestroy();
    }
}
