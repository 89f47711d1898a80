/*
 * Feeds the next-episode list widget. On each OnDataSetChanged, the factory initializes the app in
 * widget mode, loads the local home entries including hidden shows, and orders them with the home
 * screen's current-shows sort. Position 0 is a header, then one row per show, or a single empty
 * row when there are none. Each show row shows the title, a background with the chosen opacity,
 * the next-episode text, and a poster: first a shared placeholder, then the downloaded image.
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
using Android.Util;
using Android.Widget;
using Square.Picasso;
using MIROVIA.Common;
using MIROVIA.Core.Common;
using MIROVIA.Core.ViewModels.Home;
using MIROVIA.DataAccess;
using MIROVIA.DataAccess.InfoOnHomeLocal;
using MIROVIA.Domain;
using MIROVIA.i18n;
using AndroidX.Core.Content;
using MIROVIA.Droid.UI.Infra;
using MIROVIA.Droid.UI.Views;

namespace MIROVIA.Droid.UI.WidgetProviders;

[Service(Permission = "android.permission.BIND_REMOTEVIEWS", Exported = false)]
public class NextEpisodeWidgetService : RemoteViewsService
{
	public override RemoteViewsService.IRemoteViewsFactory OnGetViewFactory(Intent intent)
	{
		return new NextEpisodeRemoteViewsFactory(this.ApplicationContext);
	}
}

public class NextEpisodeRemoteViewsFactory : Java.Lang.Object, RemoteViewsService.IRemoteViewsFactory
{
	/// <summary>
	/// Poster size in pixels, computed once from the system display metrics when the class is first
	/// used.
	/// </summary>
	private static readonly int _Px = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 34, Resources.System.DisplayMetrics);
	private static readonly int _Py = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 52, Resources.System.DisplayMetrics);

	private readonly Context _context;
	/// <summary>
	/// Replaced only when the query returns non-null data. On null or an error, the previous list
	/// stays.
	/// </summary>
	private List<InfoOnHome> _infoOnHomeToDisplay = new();
	/// <summary>
	/// Loaded on the first LoadImage call under the lock, then reused for every row.
	/// </summary>
	private Bitmap _posterPlaceholder;

	public NextEpisodeRemoteViewsFactory(Context applicationContext)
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
			Setup.Initialize(inWidget: true);
			// Hidden shows are always included here, whatever the user's setting.
			var data = GetLocalInfoOnHomeQuery.ExecuteLocal(overrideEpisodeLeft: false, includeHidden: true);
			if (data != null)
			{
				_infoOnHomeToDisplay = HomeSortHelper.OrderInfoOnHome(data, Core.ViewModels.Home.HomeShowGroupType.CurrentShowWithEpisodeToSee).ToList();
			}
		}
		catch (System.Exception e)
		{
			ErrorManagementService.RecordExceptionForAnalytic(e, nameof(NextEpisodeRemoteViewsFactory), "LoadDataAsync");
			Log.Debug("MIROVIA", "load data error : " + e);
		}
	}


	/// <summary>
	/// A null or empty list gives 2, for the header and the empty row; otherwise the count is the
	/// rows plus 1 for the header.
	/// </summary>
	public int Count => _infoOnHomeToDisplay is null ? 2 : (_infoOnHomeToDisplay.Count > 0 ? _infoOnHomeToDisplay.Count + 1 : 2);

	public bool HasStableIds => true;

	public RemoteViews LoadingView => null;

	public int ViewTypeCount => 2;

	public long GetItemId(int position)
	{
		// The header gets -2 and the empty row -1; a show whose id doesn't parse as a number uses
		// its list index.
		if (position <= 0)
			return -2;

		position--; // header.

		if (_infoOnHomeToDisplay.Count - 1 < position)
			return -1;

		if (long.TryParse(_infoOnHomeToDisplay[position].Id, out long id))
			return id;

		return position;
	}

	public RemoteViews GetViewAt(int position)
	{
		try
		{
			if (position <= 0)
			{
				var headerView = new RemoteViews(_context.PackageName, Resource.Layout.incoming_episode_widget_header);
				headerView.SetTextViewText(Resource.Id.TitleTextView, Translations.Widget_NextEp_PanelTitle.ToUpperInvariant());
				headerView.SetTextColor(Resource.Id.TitleTextView, new Color(ContextCompat.GetColor(_context, ThemeHelper.SelectedColor)));

				var defineIntentToLaunchMainActivity = new Intent(_context, Java.Lang.Class.FromType(typeof(SplashScreen)));
				var pendingIntent = PendingIntent.GetActivity(_context, 12, defineIntentToLaunchMainActivity, PendingIntentFlags.Mutable);
				headerView.SetOnClickPendingIntent(Resource.Id.headerRoot, pendingIntent);

				var headerFillInIntent = new Intent();
				headerView.SetOnClickFillInIntent(Resource.Id.headerRoot, headerFillInIntent);
				return headerView;
			}

			position--; // header.

			// Reached at position 1 only when the list is empty.
			if (_infoOnHomeToDisplay.Count - 1 < position)
			{
				var emptyView = new RemoteViews(_context.PackageName, Resource.Layout.incoming_episode_widget_empty);
				emptyView.SetTextViewText(Resource.Id.NoDataTextView, Translations.Global_NothingToDisplayHere_Text);
				return emptyView;
			}

			var itemView = new RemoteViews(_context.PackageName, Resource.Layout.next_episode_widget_item);
			var data = _infoOnHomeToDisplay[position];

			itemView.SetTextViewText(Resource.Id.ShowTitleTextView, data.Title);
			try
			{
				// Same conversion as the incoming widget: 100 percent gives 255, "FF", an opaque
				// #FF1F1F1F.
				int val = (int)Math.Min(255F, (LocalSettingsService.Instance.SelectedWidgetOpacity * 255 / 100F));
				string alpha = val.ToString("X2");
				itemView.SetInt(Resource.Id.root, "setBackgroundColor", Color.ParseColor($"#{alpha}1F1F1F"));
			}
			catch (Exception ex)
			{
				ex.WriteLineIfDebuggerAttached();
			}

			//Down time
			string episodeLabel;
			try
			{
				// If this lookup throws, the exception text is used as the label instead.
				episodeLabel = GetWatchedShowEpisodesQuery.GetNextUnseenEpisodeTitleFromCache(data.Id);
			}
			catch (Exception ex)
			{
				episodeLabel = ex.ToString();
				ex.WriteLineIfDebuggerAttached();
			}

			// The two-line text is split at the newline. From "A\nB", the first field gets "A - "
			// followed by the episode label, and the date field gets "B". With fewer than two
			// parts, the one-line text is shown, and neither the episode label nor the date field
			// is set.
			string[] labels = data.NextEpisodeOn2Lines?.Split([Environment.NewLine], StringSplitOptions.None);
			if (labels != null && labels.Length >= 2)
			{
				itemView.SetTextViewText(Resource.Id.NextEpisodeInfoTextView, labels[0] + " - " + episodeLabel);
				itemView.SetTextViewText(Resource.Id.DateTextView, labels[1]);
			}
			else
			{
				itemView.SetTextViewText(Resource.Id.NextEpisodeInfoTextView, data.NextEpisodeOn1Line);
			}

			var openEpisodeIntent = new Intent();
			// The show id goes under the same extra key the incoming widget uses for episode ids.
			openEpisodeIntent.PutExtra("OPEN_INTENT_SHOWID_KEY", data.Id);
			itemView.SetOnClickFillInIntent(Resource.Id.root, openEpisodeIntent);

			LoadImage(data, itemView);
			return itemView;
		}
		catch (Exception e)
		{
			ErrorManagementService.RecordExceptionForAnalytic(e, nameof(NextEpisodeRemoteViewsFactory), $"{nameof(GetViewAt)}");
			Log.Debug("MIROVIA", "GetViewAt error : " + e);
			throw;
		}
	}

	private void LoadImage(InfoOnHome data, RemoteViews remoteView)
	{
		// Resize the image before sending it to the remote.
		try
		{
			lock (this)
			{
				if (_posterPlaceholder is null)
					_posterPlaceholder = Picasso.Get().Load(Resource.Drawable.placeholderBlack).Resize(_Px, _Py).Get();
			}

			// The placeholder is set first, so an empty url or a failed download still leaves a
			// poster shape.
			remoteView.SetImageViewBitmap(Resource.Id.imageView, _posterPlaceholder);

			string url = data.ImageUrl;
			if (string.IsNullOrEmpty(url))
			{
				Log.Error("WIDGET", "Empty final url ");
				return;
			}

			// Blocks until Picasso returns the resized bitmap, which then replaces the
			// placeholder.
			Bitmap image = Picasso.Get().Load(url).Resize(_Px, _Py).Get(); // Bitmap with correct size
			remoteView.SetImageViewBitmap(Resource.Id.imageView, image);
		}
		catch (Exception e)
		{
			// Errors are only logged, so the row keeps whichever image was set last.
			Log.Error("WIDGET", "Error in LoadImage : " + e);
		}
	}

	/// <summary>
	/// Nothing to set up or release here; data is loaded only through OnDataSetChanged.
	/// </summary>
	public void OnCreate()
	{
	}

	public void OnDestroy()
	{
	}

	#endregion
}
