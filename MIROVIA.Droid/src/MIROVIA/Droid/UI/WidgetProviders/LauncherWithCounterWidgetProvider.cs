/*
 * Draws the launcher widget with a badge counting episodes left to watch. For each placed instance
 * it sets a tap that opens SplashScreen. It then counts episodes left from the local home data and
 * shows the badge only when the count is positive, with smaller text for counts above 999.
 */
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using MIROVIA.Domain;
using MIROVIA.DataAccess.InfoOnHomeLocal;
using MIROVIA.Common;
using MIROVIA.Core.Common;
using System.Linq;

namespace MIROVIA.Droid.UI.WidgetProviders;

[BroadcastReceiver(Label = "@string/LauncherWithCounter_WidgetTitle", Exported = true)]
[IntentFilter(new string[] { AppWidgetManager.ActionAppwidgetUpdate })]
[MetaData("android.appwidget.provider", Resource = "@xml/launcherwithcounterwidgetprovider")]
public class LauncherWithCounterWidgetProvider : AppWidgetProvider
{
	public override void OnUpdate(Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds)
	{
		foreach (int i in appWidgetIds)
		{
			RemoteViews remoteViews = new(context.PackageName, Resource.Layout.launcher_with_counter_widget);

			// Set OpenApp Intent.
			var defineIntent = new Intent(context, Java.Lang.Class.FromType(typeof(SplashScreen)));
			// The whole widget root opens the app; there is no per-item click handling in this
			// widget.
			var pendingIntent = PendingIntent.GetActivity(context, 0, defineIntent, PendingIntentFlags.Mutable);
			remoteViews.SetOnClickPendingIntent(Resource.Id.appWidgetRoot, pendingIntent);

			// Set episode count
			int episodeCount = LoadData();
			// A count of 0 also covers a failed or empty load, because LoadData returns 0 in those
			// cases.
			if (episodeCount <= 0)
			{
				remoteViews.SetViewVisibility(Resource.Id.anchorCounter, ViewStates.Gone);
			}
			else
			{
				remoteViews.SetViewVisibility(Resource.Id.anchorCounter, ViewStates.Visible);
				remoteViews.SetTextViewText(Resource.Id.counterTextView, (episodeCount + string.Empty));
				// Four-digit counts use smaller text: 1000 gets 10, 999 gets 14.
				remoteViews.SetTextViewTextSize(Resource.Id.counterTextView, (int)ComplexUnitType.Dip, (episodeCount > 999 ? 10 : 14));
			}

			// Apply changes.
			appWidgetManager.UpdateAppWidget(i, remoteViews);
		}
	}

	internal int LoadData()
	{
		try
		{
			Setup.Initialize(inWidget: true);
			// Hidden shows are excluded or kept according to the user's setting.
			var data = GetLocalInfoOnHomeQuery.ExecuteLocal(overrideEpisodeLeft: false, LocalSettingsService.Instance.Data_IgnoreTraktHiddenShows);
			if (data != null)
			{
				// Check settings : included shows to start or not.
				if (LocalSettingsService.Instance.IsWidgetCounterIncludingShowsToStart == true)
				{
					// When the setting is on, every show's episodes left are counted, including
					// shows not yet started.
					return data.Sum(i => i.EpisodeLeft);
				}

				// Otherwise only shows with at least one seen episode count. For example, show A
				// (2 seen, 5 left) and show B (0 seen, 10 left) give 5 here but 15 when the
				// setting is on.
				return data.Where(i => i.AlreadySeenEpisode > 0).Sum(i => i.EpisodeLeft);
			}
		}
		catch (System.Exception e)
		{
			ErrorManagementService.RecordExceptionForAnalytic(e, nameof(LauncherWithCounterWidgetProvider), "LoadDataAsync");
			Log.Debug("MIROVIA", "load data error : " + e);
		}

		// Reached when the query returns null or an error was caught.
		return 0;
	}
}
