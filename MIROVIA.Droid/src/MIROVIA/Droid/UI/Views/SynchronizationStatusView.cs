/*
 * Shows a status line and progress bar for the synchronisation service. It is visible while a sync
 * runs and gone when it ends. Initialize inflates the layout, subscribes to the service's static
 * start, end and progress events, tints the bar, and sets the label from the service's current
 * state. Each progress event chooses a translated label for its step and adds a percentage for
 * some steps. The two error steps switch to the error color and a full determinate bar. Handlers
 * are re-added on attach and removed on detach.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using MIROVIA.Core.DataManagement;

namespace MIROVIA.Droid.UI.Views;

public class SynchronizationStatusView : RelativeLayout
{
    private TextView? _synchronizationStatusViewLayoutTextView;
    private ProgressBar? _synchronizationStatusViewLayoutProgressBar;

    /// <summary>
    /// _normalColor is static while _errorColor belongs to each instance, so every new instance
    /// starts with a null _errorColor and resolves both colors again.
    /// </summary>
    private static Android.Graphics.Color? _normalColor;
    private Android.Graphics.Color? _errorColor;

    public SynchronizationStatusView(Context context, IAttributeSet? attrs)
        : base(context, attrs)
    {
        Initialize();
    }

    public SynchronizationStatusView(Context context, IAttributeSet? attrs, int defStyle)
        : base(context, attrs, defStyle)
    {
        Initialize();
    }

    private void Initialize()
    {
        // Starts hidden; a start event or any status other than None makes it visible.
        Visibility = ViewStates.Gone;
        // These are static events, so the service keeps each instance reachable until the handlers
        // are removed when the view is detached from its window.
        SynchronisationService.SynchronisationStarted += OnSynchronisationStarted;
        SynchronisationService.SynchronisationEnded += OnSynchronisationEnded;
        SynchronisationService.SynchronisationProgressing += OnSynchronisationProgressing;
        Inflate(Context, Resource.Layout.synchronization_status_view_layout, this);
        _synchronizationStatusViewLayoutTextView = (TextView?)FindViewById(Resource.Id.SynchronizationStatusViewLayoutTextView);
        _synchronizationStatusViewLayoutProgressBar = (ProgressBar?)FindViewById(Resource.Id.SynchronizationStatusViewLayoutProgressBar);

        if (_normalColor is null || _errorColor is null)
        {
            _normalColor = new Android.Graphics.Color(ContextCompat.GetColor(this.Context!, Resource.Color.black));
            _errorColor = new Android.Graphics.Color(ContextCompat.GetColor(this.Context!, Resource.Color.orange));
        }
        if (OperatingSystem.IsAndroidVersionAtLeast((int)BuildVersionCodes.Q))
        {
            // The ProgressDrawable, drawn when the bar is determinate (the error case), gets the
            // error color; the indeterminate spinner gets the normal color.
            _synchronizationStatusViewLayoutProgressBar?.ProgressDrawable?.SetColorFilter(new Android.Graphics.BlendModeColorFilter(_errorColor!.Value, Android.Graphics.BlendMode.SrcIn!));
            _synchronizationStatusViewLayoutProgressBar?.IndeterminateDrawable?.SetColorFilter(new Android.Graphics.BlendModeColorFilter(_normalColor!.Value, Android.Graphics.BlendMode.SrcIn!));
        }
        else
        {
            _synchronizationStatusViewLayoutProgressBar?.ProgressDrawable?.SetColorFilter(_errorColor!.Value, PorterDuff.Mode.SrcIn!);
            _synchronizationStatusViewLayoutProgressBar?.IndeterminateDrawable?.SetColorFilter(_normalColor!.Value, PorterDuff.Mode.SrcIn!);
        }

        //dans le cas où branchement à posteriori à une synchro en cours
        SetSyncLabel(new CurrentSyncProgress() { CurrentStep = SynchronisationService.CurrentSyncProgress, ProgressIncurrentStep = SynchronisationService.CurrentProgressInCurrentStep });
    }

    private void OnSynchronisationProgressing(object? sender, CurrentSyncProgress e)
    {
        SetSyncLabel(e);
    }

    private void OnSynchronisationStarted(object? sender, EventArgs e)
    {
        Visibility = ViewStates.Visible;
    }

    /// <summary>
    /// The success flag is not read, so the view hides whether or not the sync succeeded.
    /// </summary>
    private void OnSynchronisationEnded(object? sender, bool success)
    {
        Visibility = ViewStates.Gone;
    }

    protected override void OnAttachedToWindow()
    {
        base.OnAttachedToWindow();
        // Removing before adding leaves exactly one subscription per event. Initialize has already
        // subscribed, so a first attach would otherwise add each handler twice, and an attach
        // after a detach restores them.
        SynchronisationService.SynchronisationStarted -= OnSynchronisationStarted;
        SynchronisationService.SynchronisationEnded -= OnSynchronisationEnded;
        SynchronisationService.SynchronisationProgressing -= OnSynchronisationProgressing;
        SynchronisationService.SynchronisationStarted += OnSynchronisationStarted;
        SynchronisationService.SynchronisationEnded += OnSynchronisationEnded;
        SynchronisationService.SynchronisationProgressing += OnSynchronisationProgressing;
    }

    protected override void OnDetachedFromWindow()
    {
        // Removing the handlers on detach lets the static events release this view.
        SynchronisationService.SynchronisationStarted -= OnSynchronisationStarted;
        SynchronisationService.SynchronisationEnded -= OnSynchronisationEnded;
        SynchronisationService.SynchronisationProgressing -= OnSynchronisationProgressing;
        base.OnDetachedFromWindow();
    }

    private void SetSyncLabel(CurrentSyncProgress progress)
    {
        var status = progress.CurrentStep;
        var text = string.Empty;

        if (_normalColor is null || _errorColor is null)
        {
            _normalColor = new Android.Graphics.Color(ContextCompat.GetColor(this.Context!, Resource.Color.black));
            _errorColor = new Android.Graphics.Color(ContextCompat.GetColor(this.Context!, Resource.Color.orange));
        }
        // Every step uses the normal color except the two error steps.
        var color = _normalColor!.Value;
        // Steps not listed, such as None, leave the text empty in the normal color.
        switch (status)
        {
            case SynchronisationService.SyncProgress.TvShowsAndTasks:
            case SynchronisationService.SyncProgress.TvShowsAndTasksCloud:
                text = i18n.Translations.StatusDisplay_SyncingShows + FormattedProgress(progress);
                break;
            case SynchronisationService.SyncProgress.StarRatings:
                text = i18n.Translations.StatusDisplay_SyncingRatings;
                break;
            case SynchronisationService.SyncProgress.HiddenItems:
                text = i18n.Translations.StatusDisplay_SyncingHiddenItems;
                break;
            case SynchronisationService.SyncProgress.Images:
                text = i18n.Translations.StatusDisplay_SyncingImages + FormattedProgress(progress);
                break;
            case SynchronisationService.SyncProgress.ShowInfos:
                text = i18n.Translations.StatusDisplay_SyncingShowInfos + FormattedProgress(progress);
                break;
            case SynchronisationService.SyncProgress.SeasonsAndEpisodesInfos:
                text = i18n.Translations.StatusDisplay_SyncingSeasonsAndEpisodes + FormattedProgress(progress);
                break;
            case SynchronisationService.SyncProgress.ExtraInfos:
                text = i18n.Translations.StatusDisplay_SyncingExtraInfo;
                break;
            case SynchronisationService.SyncProgress.Schedule:
                text = i18n.Translations.StatusDisplay_SyncingCalendar;
                break;
            case SynchronisationService.SyncProgress.Translations:
                text = i18n.Translations.StatusDisplay_SyncingTranslations + FormattedProgress(progress);
                break;
            case SynchronisationService.SyncProgress.ErrorNetworkFailure:
                color = _errorColor!.Value;
                text = i18n.Translations.StatusDisplay_SyncFailure;
                break;
            case SynchronisationService.SyncProgress.ErrorTraktAutentification:
                color = _errorColor!.Value;
                text = i18n.Translations.StatusDisplay_SyncFailureBecauseOfTrakt;
                break;
            case SynchronisationService.SyncProgress.MovieImages:
                text = i18n.Translations.StatusDisplay_SyncingMovieImages + FormattedProgress(progress);
                break;
            case SynchronisationService.SyncProgress.MovieInfos:
                text = i18n.Translations.StatusDisplay_SyncingMovieInfos + FormattedProgress(progress);
                break;
        }

        _synchronizationStatusViewLayoutTextView!.Text = text;
        _synchronizationStatusViewLayoutTextView.SetTextColor(color);
        // The color chooses the bar mode: the normal color gives an indeterminate spinner, and the
        // error color gives a determinate bar filled to 100 of 100.
        if (color == _normalColor!.Value)
        {
            _synchronizationStatusViewLayoutProgressBar!.Indeterminate = true;
        }
        else
        {
            _synchronizationStatusViewLayoutProgressBar!.Indeterminate = false;
            _synchronizationStatusViewLayoutProgressBar.Max = 100;
            _synchronizationStatusViewLayoutProgressBar.Progress = 100;
        }

        // Only shows the view, for any step except None; hiding is left to the end event.
        if (status != SynchronisationService.SyncProgress.None)
        {
            Visibility = ViewStates.Visible;
        }
    }

    /// <summary>
    /// Example: a progress of 42 gives " (42%)", because the "0" format prints no decimals. The
    /// Translations step calls this too but gets no percentage.
    /// </summary>
    private static string FormattedProgress(CurrentSyncProgress progress)
    {
        if (progress.CurrentStep == SynchronisationService.SyncProgress.Translations)
        {
            return string.Empty;
        }

        return " (" + progress.ProgressIncurrentStep.ToString("0") + "%)";
    }
}
