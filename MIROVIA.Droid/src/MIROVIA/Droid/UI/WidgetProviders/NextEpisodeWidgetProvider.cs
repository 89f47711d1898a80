/*
 * Builds each placed next-episode widget. The root opens SplashScreen, the list is fed by
 * NextEpisodeWidgetService, and list rows launch MarkEpisodeAsSeenView through a pending-intent
 * template whose extras come from each row's fill-in intent.
 */
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.Widget;
using Square.Picasso;
using MIROVIA.Core.Common;
using MIROVIA.Core.ViewModels.Home;
using MIROVIA.DataAccess;
using MIROVIA.DataAccess.InfoOnHomeLocal;
using MIROVIA.Droid.UI.Views.WidgetTarget;

namespace MIROVIA.Droid.UI.WidgetProviders;

[BroadcastReceiver(Label = "@string/Widget_NextEp_PanelTitle", Exported = true)]
[IntentFilter(new string[] { AppWidgetManager.ActionAppwidgetUpdate })]
[MetaData("android.appwidget.provider", Resource = "@xml/nextepisodewidgetprovider")]
public class NextEpisodeWidgetProvider : AppWidgetProvider
{
	public const string OPEN_INTENT_SHOW_STATUS_CHANGE = "OPEN_INTENT_SHOW_STATUS_CHANGE";
	// This value equals the literal extra key that both row factories put on their fill-in
	// intents, so a receiver can read the id through this constant.
	public const string OPEN_INTENT_EPISODE_ID_KEY = "OPEN_INTENT_SHOWID_KEY";
	public const string OPEN_INTENT_MOVIE_ID_KEY = "OPEN_INTENT_MOVIEID_KEY";

	public override void OnUpdate(Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds)
	{
		foreach (int i in appWidgetIds)
		{
			var defineServiceIntent = new Intent(context, typeof(NextEpisodeWidgetService));
			defineServiceIntent.SetPackage(context.PackageName);
			defineServiceIntent.PutExtra(AppWidgetManager.ExtraAppwidgetId, i);
			// Using the intent's URI as its data keeps the service intents for different widget
			// ids unequal, so each widget gets its own adapter binding.
			defineServiceIntent.SetData(Android.Net.Uri.Parse(defineServiceIntent.ToUri(IntentUriType.AndroidAppScheme)));

			RemoteViews remoteViews = new(context.PackageName, Resource.Layout.next_episode_widget);

			// Set OpenApp Intent.
			var openAppIntent = new Intent(context, Java.Lang.Class.FromType(typeof(SplashScreen)));
			// This pending intent and the template below both use request code 0, but they target
			// different activities, so the system keeps them as separate pending intents.
			var openAppPendingIntent = PendingIntent.GetActivity(context, 0, openAppIntent, PendingIntentFlags.Mutable);
			remoteViews.SetOnClickPendingIntent(Resource.Id.appWidgetRoot, openAppPendingIntent);

			// Apply services.
			remoteViews.SetRemoteAdapter(Resource.Id.appWidgetList, defineServiceIntent);

			// Set pendingintent template.
			var markEpisodeAsSeenIntent = new Intent(context, Java.Lang.Class.FromType(typeof(MarkEpisodeAsSeenView)));
			// Created as mutable so that each row's fill-in extras can be merged into it when a
			// row is tapped.
			var markEpisodeAsSeenPendingIntent = PendingIntent.GetActivity(context, 0, markEpisodeAsSeenIntent, PendingIntentFlags.Mutable);
			// The template applies to the list rows; taps on the root outside the list use the
			// open-app intent.
			remoteViews.SetPendingIntentTemplate(Resource.Id.appWidgetList, markEpisodeAsSeenPendingIntent);

			// Apply changes.
			appWidgetManager.UpdateAppWidget(i, remoteViews);
		}
	}
}
