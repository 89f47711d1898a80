using System;
using System.ComponentModel;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Square.Picasso;
using MIROVIA.Common;
using MIROVIA.Core.ViewModels.Home;
using MIROVIA.Core.ViewModels.MovieDetails;
using MIROVIA.Domain.Enums;
using MIROVIA.Droid.UI.Infra;
using MIROVIA.Helpers.IOC;
using MIROVIA.Helpers.WeakSubscription;
using MIROVIA.i18n;

namespace MIROVIA.Droid.UI.Views.Home;

/// <summary>
/// Cell of the popular lists: a group header, a show or movie suggestion, the "view more" button
/// of the recommendations, a padding or an ad. Only the views of its own kind are looked up.
/// </summary>
public class PopularMediaItemViewHolder : RecyclerView.ViewHolder
{
    private const string PicassoTag = "HomeView_Popular";

    private ShowSuggestion? _show;
    private MovieSuggestion? _movie;
    private MediaItemType _viewMoreType;
    private bool _isQuickPeekDisplayed;
    private NotifyPropertyChangedEventSubscription? _itemSubscription;
    private NotifyPropertyChangedEventSubscription? _imageSubscription;

    public TextView? ShowTitle { get; set; }

    public ImageView? ShowImage { get; }

    public bool IsHeader { get; }

    public bool IsViewMoreButton { get; }

    public bool IsPadding { get; }

    public bool IsAd { get; }

    public PopularMediaItemViewHolder(View itemView, bool isHeader, bool isViewMore = false, bool isPadding = false, bool isAd = false) : base(itemView)
    {
        IsHeader = isHeader;
        IsViewMoreButton = isViewMore;
        IsPadding = isPadding;
        IsAd = isAd;

        if (isPadding)
            return;

        if (isAd)
        {
            (itemView as AdControl)?.Init();
            return;
        }

        ShowTitle = itemView.FindViewById<TextView>(isHeader || isViewMore ? Resource.Id.showTitle : Resource.Id.show_title);

        if (isViewMore)
        {
            itemView.Clickable = true;
            itemView.Click += (_, _) => ServiceLocatorMirovia.NavigationService.NavigateToPersonalRecommendationsPage(_viewMoreType);
            return;
        }

        if (!isHeader)
            ShowImage = itemView.FindViewById<ImageView>(Resource.Id.show_image);
    }

    internal void Fill(ShowSuggestion show)
    {
        _movie = null;
        _show = show;
        if (ShowTitle != null)
            ShowTitle.Text = show.TitleToDisplay;

        Subscribe(show, show.ImageUrlManager);
        LoadImage(show.ImageUrlManager.FinalImageUrl);
    }

    internal void Fill(MovieSuggestion movie)
    {
        _show = null;
        _movie = movie;
        if (ShowTitle != null)
            ShowTitle.Text = movie.TitleToDisplay;

        Subscribe(movie, movie.ImageUrlManager);
        LoadImage(movie.ImageUrlManager.FinalImageUrl);
    }

    /// <summary>
    /// The button opens the personal recommendations of the given media type.
    /// </summary>
    internal void FillViewMore(MediaItemType type)
    {
        _viewMoreType = type;
        if (ShowTitle != null)
            ShowTitle.Text = Translations.Home_Popular_ViewMoreButtonText;
    }

    /// <summary>
    /// Opens the quick peek of the bound suggestion; a second tap while it is open does nothing.
    /// </summary>
    internal void DisplayQuickPeek()
    {
        if (_isQuickPeekDisplayed)
            return;

        if (ServiceLocatorMirovia.MessageService is not AndroidMessageService messageService)
            return;

        try
        {
            ServiceLocatorMirovia.AnalyticsService.SendAction("action", "DisplayQuickPeek");
            if (_show != null)
            {
                _isQuickPeekDisplayed = true;
                messageService.DisplayShowQuickPeekAsync(_show, OnQuickPeekClosed);
            }
            else if (_movie != null)
            {
                _isQuickPeekDisplayed = true;
                messageService.DisplayMovieQuickPeekAsync(_movie, OnQuickPeekClosed);
            }
        }
        catch (Exception ex)
        {
            _isQuickPeekDisplayed = false;
            ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(PopularMediaItemViewHolder), nameof(DisplayQuickPeek));
        }
    }

    private void OnQuickPeekClosed()
    {
        _isQuickPeekDisplayed = false;
    }

    /// <summary>
    /// The previous item's subscriptions are dropped first, so a recycled cell only follows the
    /// suggestion it shows: its translated title and its image once the URL is known.
    /// </summary>
    private void Subscribe(INotifyPropertyChanged item, ImageUrlManager imageUrlManager)
    {
        _itemSubscription?.Dispose();
        _imageSubscription?.Dispose();
        _itemSubscription = item.WeakSubscribe(OnItemPropertyChanged);
        _imageSubscription = imageUrlManager.WeakSubscribe(OnImagePropertyChanged);
    }

    private void OnItemPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName != nameof(ShowSuggestion.TitleToDisplay) || ShowTitle == null)
            return;

        if (sender == _show)
            ShowTitle.Text = _show!.TitleToDisplay;
        else if (sender == _movie)
            ShowTitle.Text = _movie!.TitleToDisplay;
    }

    private void OnImagePropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName != nameof(ImageUrlManager.FinalImageUrl))
            return;

        var current = _show?.ImageUrlManager ?? _movie?.ImageUrlManager;
        if (sender != current)
            return;

        LoadImage(current.FinalImageUrl);
    }

    private void LoadImage(string? url)
    {
        if (ShowImage == null)
            return;

        // A slower request for the previous suggestion must not land in this cell.
        Picasso.Get().CancelRequest(ShowImage);
        if (string.IsNullOrEmpty(url))
        {
            ShowImage.SetImageResource(ThemeHelper.BackgroundPlaceHolder);
            return;
        }

        Picasso.Get().Load(url)
            .Tag(PicassoTag)
            .Placeholder(ThemeHelper.BackgroundPlaceHolder)
            .Fit()
            .CenterInside()
            .Into(ShowImage);
    }
}
