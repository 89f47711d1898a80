/*
 * Supplies the rows of the incoming-episode stack widget. The service gives the system a factory
 * built on the application context. On each OnDataSetChanged, that factory initializes the app in
 * widget mode, reads cached upcoming episodes, and keeps those dated today or later in local time.
 * Position 0 is always a header, followed by one row per episode, or by a single "nothing to
 * display" row when the list is empty. Each episode row shows the show and episode titles, the air
 * time with a day countdown, a background with the chosen opacity, a poster and a fill-in intent
 * carrying the episode id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Square.Picasso;
using MIROVIA.Common;
using MIROVIA.Core.Common;
using MIROVIA.Core.Helpers;
using MIROVIA.Core.ViewModels.Home;
using MIROVIA.DataAccess.Season;
using MIROVIA.Domain;
using MIROVIA.Helpers;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;
using MIROVIA.DataAccess;
using AndroidX.Core.Content;
using MIROVIA.Droid.UI.Infra;
using MIROVIA.DataAccess.InfoOnHomeLocal;

namespace MIROVIA.Droid.UI.WidgetProviders;

[Service(Permission = "android.permission.BIND_REMOTEVIEWS", Exported = false)]
public class IncomingEpisodeWidgetService : RemoteViewsService
{
	public override RemoteViewsService.IRemoteViewsFactory OnGetViewFactory(Intent intent)
	{
		return new IncomingEpisodeRemoteViewsFactory(ApplicationContext);
	}
}

public class IncomingEpisodeRemoteViewsFactory : Java.Lang.Object, RemoteViewsService.IRemoteViewsFactory
{
	private readonly Context _context;
	/// <summary>
	/// Replaced as a whole by LoadData. If loading throws, the previous list is kept.
	/// </summary>
	private List<ToastInformationForIncomingEpisodeWithUrl> _episodes = new();

	public IncomingEpisodeRemoteViewsFactory(Context applicationContext)
	{
		_context = applicationContext;
	}

	#region Methods

	public void OnDataSetChanged()
	{
		LoadData();
	}

	private void LoadData()
	{
		try
		{
			// Initialization runs before any settings or cache access below.
			Setup.Initialize(inWidget: true);

			AvailableLanguages language = LocalSettingsService.Instance.UI_SelectedDataLanguage;
			bool excludeHiddenShows = LocalSettingsService.Instance.Data_IgnoreTraktHiddenShows;
			var data = GetShowSeasonsQuery.GetToastInformationsForIncomingEpisodesFromCache(language, true, 45,
																							excludeHiddenShows, 0, true);

			var dateConverterService = ServiceLocatorMirovia.DateConverterService;
			// Only calendar dates are compared. An episode airing at 08:00 today gives 0 and is
			// kept even after that time has passed; one dated yesterday gives -1 and is dropped.
			data = data.Where(data => (dateConverterService.ComputeLocalDateTime(data.FirstAired, data.ShowTimezone).Date
										- DateTime.Now.Date).TotalDays >= 0).ToList();
			_episodes = data;
		}
		catch (Exception e)
		{
			// The error is recorded and swallowed, so the widget keeps showing its last list.
			ErrorManagementService.RecordExceptionForAnalytic(e, nameof(IncomingEpisodeRemoteViewsFactory), "LoadDataAsync");
			Log.Debug("MIROVIA", "LoadDataAsync error : " + e);
		}
	}


	/// <summary>
	/// The header plus one row per episode: 3 episodes give 4. With no episodes the count is 2, for
	/// the header and the empty row.
	/// </summary>
	public int Count => _episodes?.Count > 0 ? _episodes.Count + 1 : 2;

	public bool HasStableIds => true;

	public RemoteViews LoadingView => null;

	/// <summary>
	/// Three row layouts are used: header, empty and item.
	/// </summary>
	public int ViewTypeCount => 3;

	public long GetItemId(int position)
	{
		// The header gets -2 and the empty row -1, which keeps them apart from numeric episode
		// ids. A non-numeric episode id falls back to its list index.
		if (position <= 0)
			return -2;

		position--; // header.

		if (_episodes.Count - 1 < position)
		{
			return -1;
		}

		if (long.TryParse(_episodes[position].EpisodeId, out long id))
		{
			return id;
		}

		return position;
	}

	public RemoteViews GetViewAt(int position)
	{
		try
		{
			// The header gets a direct click intent to SplashScreen, plus an empty fill-in intent.
			if (position <= 0)
			{
				var headerView = new RemoteViews(_context.PackageName, Resource.Layout.incoming_episode_widget_header);
				headerView.SetTextViewText(Resource.Id.TitleTextView, Translations.Home_Incoming_PanelTitle_Header);
				headerView.SetTextColor(Resource.Id.TitleTextView, new Color(ContextCompat.GetColor(_context, ThemeHelper.SelectedColor)));

				var defineIntentToLaunchMainActivity = new Intent(_context, Java.Lang.Class.FromType(typeof(SplashScreen)));
				var pendingIntent = PendingIntent.GetActivity(_context, 0, defineIntentToLaunchMainActivity, PendingIntentFlags.Mutable);
				headerView.SetOnClickPendingIntent(Resource.Id.headerRoot, pendingIntent);

				var headerFillInIntent = new Intent();
				headerView.SetOnClickFillInIntent(Resource.Id.headerRoot, headerFillInIntent);
				return headerView;
			}

			position--; // header.
			// Reached at position 1 when the list is empty, since Count is 2 in that case.
			if (_episodes.Count - 1 < position)
			{
				var emptyView = new RemoteViews(_context.PackageName, Resource.Layout.incoming_episode_widget_empty);
				emptyView.SetTextViewText(Resource.Id.NoDataTextView, Translations.Global_NothingToDisplayHere_Text);
				return emptyView;
			}

			var itemView = new RemoteViews(_context.PackageName, Resource.Layout.incoming_episode_widget_item);
			var episode = _episodes[position];
			itemView.SetTextViewText(Resource.Id.ShowTitleTextView, episode.ShowTitle);

			try
			{
				// Converts the opacity percent to an alpha byte. For example, 50 gives 127.5,
				// which truncates to 127, written "7F", so the background is #7F1F1F1F. The result
				// is capped at 255.
				int val = (int)Math.Min(255F, (LocalSettingsService.Instance.SelectedWidgetOpacity * 255 / 100F));
				string alpha = val.ToString("X2");
				itemView.SetInt(Resource.Id.root, "setBackgroundColor", Color.ParseColor($"#{alpha}1F1F1F"));
			}
			catch (Exception ex)
			{
				// If the color can't be built, the row keeps its layout's default background.
				ex.WriteLineIfDebuggerAttached();
			}

			string episodeText = EpisodeNumberFormatter.FormatEpisodeNumber(episode.Season, episode.Number, episode.AbsoluteNumber) + ": " + episode.EpisodeTitle;
			itemView.SetTextViewText(Resource.Id.EpisodeTitleTextView, episodeText);

			var time = ServiceLocatorMirovia.DateConverterService.ComputeLocalDateTime(episode.FirstAired, episode.ShowTimezone);
			// Both values are whole dates, so the difference is already an integer. For example,
			// tomorrow gives 1 and uses the singular text, 3 uses the plural, and today gives 0,
			// which shows the "today" text.
			var days = (int)Math.Ceiling((time.Date - DateTime.Now.Date).TotalDays);
			string daysString;
			if (days <= 0)
			{
				daysString = Translations.Home_Code_Incoming_Today.ToLowerInvariant();
			}
			else
			{
				// The format receives the day count and an "s" suffix for plurals; the translation
				// decides which of them it shows.
				daysString = string.Format(days > 1 ? Translations.Incoming_InXDayPlural : Translations.Incoming_InXDaySingle, days, days > 1 ? "s" : string.Empty);
			}

			itemView.SetTextViewText(Resource.Id.InDaysTextView, DateFormatHelper.GetFormattedValueForDate(time) + " " + DateFormatHelper.GetFormattedValueForHour(time) + " - " + daysString);

			var openEpisodeIntent = new Intent();
			openEpisodeIntent.PutExtra("OPEN_INTENT_SHOWID_KEY", episode.EpisodeId);
			// Only the extras go here; the provider's HomeView template supplies the target
			// activity.
			itemView.SetOnClickFillInIntent(Resource.Id.root, openEpisodeIntent);

			// The image is loaded last and blocks until the download finishes or fails.
			LoadImage(episode, itemView);
			return itemView;
		}
		catch (Exception e)
		{
			ErrorManagementService.RecordExceptionForAnalytic(e, nameof(IncomingEpisodeRemoteViewsFactory), $"{nameof(GetViewAt)}");
			Log.Error(nameof(IncomingEpisodeRemoteViewsFactory), $"Error in {nameof(GetViewAt)} : " + e);
			throw;
		}
	}

	private void LoadImage(ToastInformationForIncomingEpisodeWithUrl data, RemoteViews remoteView)
	{
		try
		{
			// Resize the image before sending it to the remote.
			var Px = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 34, Resources.System.DisplayMetrics);
			// 34×52 dp is converted to pixels with the system display metrics, so the bitmap is
			// resized before it is packed into the RemoteViews.
			var Py = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 52, Resources.System.DisplayMetrics);
			// The image is cleared first, so an empty url or a failed download leaves the slot
			// blank.
			remoteView.SetImageViewBitmap(Resource.Id.imageView, null);

			lock (this)
			{
				string url = data.Url;
				if (!string.IsNullOrEmpty(url))
				{
					// Picasso's Get() blocks the calling thread; the lock lets only one download
					// run at a time for this factory.
					Bitmap image = Picasso.Get().Load(url).Resize(Px, Py).Get(); // Bitmap with correct size
					remoteView.SetImageViewBitmap(Resource.Id.imageView, image);
				}
			}
		}
		catch (Exception ex)
		{
			ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(IncomingEpisodeRemoteViewsFactory), "LoadImageAsync");
			Log.Error(nameof(IncomingEpisodeRemoteViewsFactory), "Error in LoadImageAsync : " + ex);
		}
	}


	/// <summary>
	/// Nothing to set up or release here; the data arrives through OnDataSetChanged.
	/// </summary>
	public void OnCreate()
	{
	}

	public void OnDestroy()
	{
	}

	#endregion
}
